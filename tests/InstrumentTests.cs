/*
 * Plays the instrument scenes through the command interpreter as a player would. Each outcome is
 * checked in three places: the SoundEngine lines in the captured log, the state of scene objects
 * (animators, sprites, transforms, UI controls) and the values saved in PlayerPrefs. Do runs each
 * command and then one frame, and fails on any reply containing "error:", so assertions see the
 * state right after that frame. Several tests call Game.Start a second time to check that what the
 * first run saved is shown and applied again.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The instruments and their panels, played through the scenes as the player builds them:
/// drums, keyboards, tunes, effects, metronome, settings, cameras and the kit's skins.</summary>
public class InstrumentTests : DeviceTest
{
    /// <summary>
    /// Path prefixes for the game UI. FX and Volume sit under the menu panel, while the tunes panel
    /// hangs directly under the canvas.
    /// </summary>
    const string UI = "Canvas/Panel_Menu/GameUI/";
    const string FX = UI + "FXPanel/";
    const string Tunes = "Canvas/TunesPanel/";
    const string Volume = "Canvas/Panel_Menu/SettingsPanel/Volume/";

    /// <summary>Commands as the player takes them: a frame runs after each.</summary>
    static void Do(params string[] commands)
    {
        // Each command is checked and then followed by Host.Frame, so a later command sees the
        // effects of the earlier one. The Do in MenuTests runs no frame and relies on wait
        // commands instead.
        foreach (string command in commands)
        {
            Assert.DoesNotContain("error:", Commands.Run(command));
            Host.Frame();
        }
    }

    static GameObject Find(string path) { return Commands.Find(path); }

    static T Get<T>(string path) where T : Component { return Find(path).GetComponent<T>(); }

    /// <summary>
    /// Joins the sprite names of every child SpriteRenderer named Tag, in hierarchy order. At start
    /// this gives "C2,C3,C4,C5,C6,C7", one label per octave.
    /// </summary>
    static string Tags(string keyboard)
    {
        return string.Join(",", Find(keyboard).GetComponentsInChildren<SpriteRenderer>()
            .Where(r => r.gameObject.name == "Tag").Select(r => r.sprite.name));
    }

    // ------------------------------------------------------------------ job 4: drums

    [Fact]
    public void TouchingADrumSoundsItAnimatesTheKitAndSticksAndReleasingStopsIt()
    {
        Game.Start("Garage3D");
        // The sticks start hidden. Touching a drum shows the stick for its side and plays both
        // animations.
        Assert.False(Find("DrumKit/LeftStick").activeSelf);
        Do("down DrumKit/Snare");
        // Drums play on channel 9 from bank 128. The snare is note 38, and the kit in use at start
        // is program 4.
        Assert.Contains("SoundEngine: NoteOn channel 9 note 38 velocity 127 (bank 128 program 4)", Sounds);
        Assert.Equal("Snare_Animation", Get<Animator>("DrumKit/Snare").CurrentState);
        Assert.True(Find("DrumKit/LeftStick").activeSelf);
        Assert.Equal("DrumStick", Get<Animator>("DrumKit/LeftStick").CurrentState);
        Do("down DrumKit/Hi_Hat/Open");
        Assert.Equal("Hi_HatAnimation_Open_HH", Get<Animator>("DrumKit/Hi_Hat").CurrentState);
        Assert.True(Find("DrumKit/RightStick").activeSelf);
        Do("up DrumKit/Snare");
        // Releasing sends a NoteOff for the same note, and it is the latest sound line.
        Assert.Equal("SoundEngine: NoteOff channel 9 note 38", Sounds.Last());
        AssertNoErrors();
    }

    [Fact]
    public void BeatPadTilesFlashAndFadeByThemselvesOrOnRelease()
    {
        Game.Start("BeatPad");
        SpriteRenderer snare = Get<SpriteRenderer>("BottomBeatPad/Snare"), ride = Get<SpriteRenderer>("BottomBeatPad/Ride");
        // Commands.Run is used here without a frame, so both tiles are pressed within the same
        // frame and their lit colours are checked together.
        Commands.Run("down BottomBeatPad/Snare");
        Commands.Run("down BottomBeatPad/Ride");
        Assert.Contains("SoundEngine: NoteOn channel 9 note 51 velocity 127 (bank 128 program 4)", Sounds);
        Assert.Equal(BeatpadAnimationController.getHexColor(0x5FB7C9), snare.color);
        Assert.Equal(BeatpadAnimationController.getHexColor(0xD39BB9), ride.color);
        // After release and 0.4 s the snare tile has faded to its dim colour. The ride, still
        // held, keeps its lit colour and fades only after its own release.
        Do("up BottomBeatPad/Snare", "wait 0.4");
        Assert.Equal(BeatpadAnimationController.getHexColor(0x2A565F), snare.color);
        Assert.Equal(BeatpadAnimationController.getHexColor(0xD39BB9), ride.color);
        Do("up BottomBeatPad/Ride", "wait 0.4");
        Assert.Equal(BeatpadAnimationController.getHexColor(0x5A3E4D), ride.color);
        Assert.Contains("SoundEngine: NoteOff channel 9 note 51", Sounds);
        AssertNoErrors();
    }

    // ------------------------------------------------------------------ job 5: keyboards

    [Fact]
    public void KeysSoundAndAnimateAndFollowASlidingFinger()
    {
        Game.Start("Garage3D");
        // The top keyboard plays on channel 0 with program 39, and the bottom keyboard on channel
        // 1 with program 8. Key0 of the top one sounds note 36.
        Animator key = Get<Animator>("Keyboard/TopKeyboard/Key0");
        Do("down Keyboard/TopKeyboard/Key0");
        Assert.Contains("SoundEngine: NoteOn channel 0 note 36 velocity 127 (bank 0 program 39)", Sounds);
        Assert.True(key.GetBool("KeyDown"));
        Do("up Keyboard/TopKeyboard/Key0");
        Assert.Equal("SoundEngine: NoteOff channel 0 note 36", Sounds.Last());
        Assert.True(key.GetBool("KeyUp"));
        Assert.False(key.GetBool("KeyDown"));
        // Enter and exit act like a finger sliding onto and off a key. They start and stop the
        // key's note the same way down and up do.
        Do("enter Keyboard/BottomKeyboard/Key4");
        Assert.Equal("SoundEngine: NoteOn channel 1 note 40 velocity 127 (bank 0 program 8)", Sounds.Last());
        Assert.True(Get<Animator>("Keyboard/BottomKeyboard/Key4").GetBool("KeyDown"));
        Do("exit Keyboard/BottomKeyboard/Key4");
        Assert.Equal("SoundEngine: NoteOff channel 1 note 40", Sounds.Last());
        AssertNoErrors();
    }

    [Fact]
    public void BeatPadKeysOctavesAndSwitchersMoveBothKeyboards()
    {
        Game.Start("BeatPad");
        Do("down TopKeyboard/Key0");
        Assert.Equal("white_key_down", Get<SpriteRenderer>("TopKeyboard/Key0").sprite.name);
        Do("up TopKeyboard/Key0");
        Assert.Equal("white_key", Get<SpriteRenderer>("TopKeyboard/Key0").sprite.name);
        Assert.Equal("C2,C3,C4,C5,C6,C7", Tags("TopKeyboard"));

        // Three Plus clicks shift the top keyboard up three octaves. Key0 goes from note 36 to 60
        // (36 + 3 × 12), and the tags go from C2..C7 to C4..C9.
        Do("click " + UI + "Octave/Plus", "click " + UI + "Octave/Plus", "click " + UI + "Octave/Plus", "down TopKeyboard/Key0");
        Assert.Equal("SoundEngine: NoteOn channel 0 note 60 velocity 127 (bank 0 program 39)", Sounds.Last());
        Assert.Equal("C4,C5,C6,C7,C8,C9", Tags("TopKeyboard"));
        // Five Minus clicks from C4 would reach C-1, but the tags stop at C0, so the octave is
        // held at its low end.
        for (int i = 0; i < 5; i++) Do("click " + UI + "Octave/Minus");
        Assert.Equal("C0,C1,C2,C3,C4,C5", Tags("TopKeyboard"));

        Do("click Canvas/BottomSwitcher/KeyboardToggle");
        Assert.True(Find("BottomKeyboard").activeSelf);
        Assert.False(Find("BottomBeatPad").activeSelf);
        // The bottom keyboard shows the same C0 tags, so the octave setting applies to both
        // keyboards. Its Key0 sounds note 12 on channel 1.
        Assert.Equal("C0,C1,C2,C3,C4,C5", Tags("BottomKeyboard"));
        Do("down BottomKeyboard/Key0");
        Assert.Equal("SoundEngine: NoteOn channel 1 note 12 velocity 127 (bank 0 program 8)", Sounds.Last());

        // Switching the top area to drums hides the top keyboard. The top beat pad's Bass sounds
        // note 35 on the drum channel.
        Do("click Canvas/TopSwitcher/DrumToggle");
        Assert.False(Find("TopKeyboard").activeSelf);
        Do("down TopBeatPad/Bass");
        Assert.Equal("SoundEngine: NoteOn channel 9 note 35 velocity 127 (bank 128 program 4)", Sounds.Last());
        AssertNoErrors();
    }

    [Fact]
    public void SwipesBetweenTheLinesScrollTheKeyboardWithinItsClamp()
    {
        Game.Start("BeatPad");
        Transform keyboard = Find("TopKeyboard").transform;
        // The arguments are x, y, dx and dy. A 216-pixel swipe at y 1000 moves the keyboard to x
        // 2, one at y 300 leaves it there, and large swipes stop at the clamps 8 and -17.08.
        Do("swipe 960 1000 216 0");
        Assert.Equal(2f, keyboard.position.x, 3);
        Do("swipe 960 300 216 0");
        Assert.Equal(2f, keyboard.position.x, 3);
        Do("swipe 960 1000 5000 0");
        Assert.Equal(8f, keyboard.position.x, 3);
        Do("swipe 960 1000 -50000 0");
        Assert.Equal(-17.08f, keyboard.position.x, 3);
    }

    [Fact]
    public void BeatPadLayoutFollowsTheScreenRatio()
    {
        // On a 2436x1125 screen the keyboard and beat pad are stretched by 1.15 on x. The right
        // clamp scales with them: 8 × 1.15 = 9.2.
        Environment.SetEnvironmentVariable("DEVICE_SCREEN", "2436x1125");
        Game.Start("BeatPad");
        Assert.Equal(new Vector3(1.15f, 0.96f, 1f), Find("TopKeyboard").transform.localScale);
        Assert.Equal(new Vector3(1.15f, 1f, 1f), Find("BottomBeatPad").transform.localScale);
        Assert.Equal(new Vector3(0.9f, 0.9f, 1f), Find("Canvas/TopSwitcher").transform.localScale);
        Do("swipe 1200 1000 50000 0");
        Assert.Equal(8f * 1.15f, Find("TopKeyboard").transform.position.x, 3);

        // On a 2048x1536 screen they are narrowed to 0.75, so the clamp becomes 8 × 0.75 = 6.
        Environment.SetEnvironmentVariable("DEVICE_SCREEN", "2048x1536");
        Game.Start("BeatPad");
        Assert.Equal(new Vector3(0.75f, 1f, 1f), Find("TopKeyboard").transform.localScale);
        Assert.Equal(new Vector3(1.2f, 0.9f, 1f), Find("Canvas/TopSwitcher/KeyboardToggle").transform.localScale);
        Do("swipe 1000 1000 50000 0");
        Assert.Equal(8f * 0.75f, Find("TopKeyboard").transform.position.x, 3);
    }

    // ------------------------------------------------------------------ job 13: tunes

    [Fact]
    public void TunesLoadBuiltInInstrumentsAndLockTheOthers()
    {
        Game.Start("Garage3D");
        // The short wait lets the picker fill before its locks are read. For an unpaid user Tune3
        // is locked and Tune1 is not.
        Do("click " + UI + "Button_Tune", "click " + Tunes + "Toggles/TopKey", "wait 0.05");
        Assert.True(Find(Tunes + "Picker/Content/Tune3/Lock").activeSelf);
        Assert.False(Find(Tunes + "Picker/Content/Tune1/Lock").activeSelf);
        // Picking a tune loads it into the keyboard's channel, saves TopKeyboardProgram and starts
        // hiding the panel. Half a second later the panel is inactive.
        Do("click " + Tunes + "Picker/Content/Tune1");
        Assert.Contains("SoundEngine: LoadMidiPlayer channel 0 bank 0 program 8", Sounds);
        Assert.Equal(8, PlayerPrefs.GetInt("TopKeyboardProgram"));
        Assert.False(Get<Animator>("Canvas/TunesPanel").GetBool("Show"));
        Do("down Keyboard/TopKeyboard/Key0", "wait 0.5");
        Assert.Equal("SoundEngine: NoteOn channel 0 note 36 velocity 127 (bank 0 program 8)", Sounds.Last());
        Assert.False(Find("Canvas/TunesPanel").activeSelf);

        // Reopening the panel marks the tune in use with USING and an outline, and the others with
        // SELECT.
        Do("click " + UI + "Button_Tune", "wait 0.05");
        Assert.Equal("USING", Get<Text>(Tunes + "Picker/Content/Tune1/Text").text);
        Assert.True(Get<Outline>(Tunes + "Picker/Content/Tune1").enabled);
        Assert.Equal("SELECT", Get<Text>(Tunes + "Picker/Content/Tune0/Text").text);

        // A locked tune on the bottom keyboard opens the subscribe panel instead. It loads no
        // program and saves none.
        Do("click " + Tunes + "Toggles/BottomKey", "click " + Tunes + "Picker/Content/Tune3");
        Assert.True(Find("Canvas/SubscribePanel").activeSelf);
        Assert.DoesNotContain(Sounds, s => s.Contains("program 48"));
        Assert.False(PlayerPrefs.HasKey("BottomKeyboardProgram"));

        // Tune3 in the drum list is not locked. It saves DrumProgram 2, and the snare then plays
        // program 2.
        Do("click " + Tunes + "Toggles/Drum", "click " + Tunes + "Picker/Content/Tune3", "down DrumKit/Snare");
        Assert.Equal(2, PlayerPrefs.GetInt("DrumProgram"));
        Assert.Equal("SoundEngine: NoteOn channel 9 note 38 velocity 127 (bank 128 program 2)", Sounds.Last());
        AssertNoErrors();
    }

    [Fact]
    public void OfflineAPaidUserGetsTheSoundbanksOnTheDeviceAndAnAlertForOthers()
    {
        // With no network and one soundbank file already in the data folder, a paid user sees
        // Tune3 unlocked. Picking Tune3 raises the network alert rather than the subscribe panel,
        // while Tune5 loads as bank 1, program 81.
        Environment.SetEnvironmentVariable("DEVICE_NETWORK", "none");
        Directory.CreateDirectory(Path.Combine(DataPath, "Soundbank"));
        File.WriteAllBytes(Path.Combine(DataPath, "Soundbank", "instrument-1-81.sf2"), new byte[] { 0 });
        try
        {
            // The paid flag is reset in finally, so a failing assertion cannot leave later tests
            // paid.
            SetPaid(true);
            Game.Start("Garage3D");
            Do("click " + UI + "Button_Tune", "click " + Tunes + "Toggles/BottomKey", "wait 0.05");
            Assert.False(Find(Tunes + "Picker/Content/Tune3/Lock").activeSelf);
            Do("click " + Tunes + "Picker/Content/Tune3");
            Assert.Equal("Sorry! Network is unavailable!", Get<Text>("Canvas/AlertDialog/background/Message").text);
            Assert.Empty(Host.Roots().Where(r => r.name == "Canvas").SelectMany(c => c.GetComponentsInChildren<SubscribePanelController>(true)));
            Do("click " + Tunes + "Picker/Content/Tune5");
            Assert.Contains("SoundEngine: LoadMidiPlayer channel 1 bank 1 program 81", Sounds);
            Assert.Equal(81, PlayerPrefs.GetInt("BottomKeyboardProgram"));
        }
        finally
        {
            SetPaid(false);
        }
    }

    // ------------------------------------------------------------------ job 14: effects

    [Fact]
    public void EffectSwitchesKnobsAndSlidersSetTheEngineAndAreShownAgain()
    {
        Game.Start("Garage3D");
        // Switching Echo on sends the on line and then its params: wetdry 50, feedback 50 and
        // delay 500.
        Do("click " + UI + "Button_Effect", "click " + FX + "Echo/Toggle");
        Assert.Equal(new[] { "SoundEngine: Echo on", "SoundEngine: Echo params wetdry 50 feedback 50 delay 500" }, Sounds.Skip(Sounds.Length - 2));
        // Dragging the delay knob lands the delay between 1 and 499. The new value is sent at once
        // and shown truncated to whole ms.
        Do("drag " + FX + "Echo/Delay 0 50");
        float delay = PlayerPrefabs_Utils.GetEchoDelay();
        Assert.InRange(delay, 1f, 499f);
        Assert.Equal("SoundEngine: Echo params wetdry 50 feedback 50 delay " + delay, Sounds.Last());
        Assert.Equal((int)delay + "ms", Get<Text>(FX + "Echo/DelayText").text);
        // A slider value of 0.8 reaches the engine as wetdry 80, and the other params are sent
        // unchanged.
        Do("slide " + FX + "Echo/WetDry 0.8");
        Assert.Equal("SoundEngine: Echo params wetdry 80 feedback 50 delay " + delay, Sounds.Last());
        Do("click " + FX + "Reverb/Toggle", "slide " + FX + "Reverb/Mix 0.5");
        Assert.Contains("SoundEngine: Reverb on", Sounds);
        // A Reverb mix of 0.5 is sent as -48.
        Assert.Equal("SoundEngine: Reverb params mix -48 time 1000 highfreqrtratio 0.001", Sounds.Last());
        // Clicking the panel's background closes it.
        Do("click Canvas/Panel_Menu/GameUI/FXPanel");
        Assert.False(Find(UI + "FXPanel").activeSelf);

        // A second start must restore the saved switches and values. ClearLog drops the first
        // run's lines, so the on lines checked below come from the restore.
        Game.Start("Garage3D");
        ClearLog();
        Do("click " + UI + "Button_Effect");
        Assert.True(Get<Toggle>(FX + "Echo/Toggle").isOn);
        Assert.Equal(0.8f, Get<Slider>(FX + "Echo/WetDry").value, 4);
        Assert.Equal(0.5f, Get<Slider>(FX + "Reverb/Mix").value, 4);
        // On restore the delay text shows one decimal, unlike the whole ms shown while dragging.
        Assert.Equal(delay.ToString("0.0") + "ms", Get<Text>(FX + "Echo/DelayText").text);
        // The knob angle maps delay 1..2000 onto one turn backwards. For example, delay 500 gives
        // 360 - 360 × 499 / 1999 ≈ 270.1 degrees.
        Assert.Equal(360f - 360f * (delay - 1) / 1999f, Find(FX + "Echo/Delay").transform.eulerAngles.z, 1);
        Assert.Contains("SoundEngine: Echo on", Sounds);
        Assert.Contains("SoundEngine: Reverb on", Sounds);
        AssertNoErrors();
    }

    [Fact]
    public void ASwitchedOffEffectKeepsItsSettingsUntilSwitchedOn()
    {
        Game.Start("Garage3D");
        Do("click " + UI + "Button_Effect");
        ClearLog();
        // While Distortion is off, changing edge and cutoff sends nothing to the engine but still
        // saves both. The cutoff text shows whole Hz.
        Do("slide " + FX + "Distortion/Edge 0.4", "drag " + FX + "Distortion/LowPassCutOff 0 50");
        Assert.Empty(Sounds);
        float edge = PlayerPrefabs_Utils.GetDistortionIntensityEdge(), cutoff = PlayerPrefabs_Utils.GetDistortionPreLowpassCutoff();
        Assert.Equal((int)cutoff + "Hz", Get<Text>(FX + "Distortion/LowPassCutOffText").text);
        Assert.Equal(2400f, PlayerPrefabs_Utils.GetDistortionPostEQBandwidth());
        // Switching Distortion on sends the on line and then one params line carrying the saved
        // edge, bandwidth and cutoff.
        Do("click " + FX + "Distortion/Toggle");
        Assert.Equal(new[] { "SoundEngine: Distortion on", "SoundEngine: Distortion params edge " + edge + " posteqbandwidth 2400 prelowpasscutoff " + cutoff }, Sounds);
        // Switching it off again sends only the off line and saves the switch as off.
        Do("click " + FX + "Distortion/Toggle");
        Assert.Equal("SoundEngine: Distortion off", Sounds.Last());
        Assert.False(PlayerPrefabs_Utils.GetDistortionOPEN());
    }

    // ------------------------------------------------------------------ job 15: metronome

    [Fact]
    public void MetronomeSliderSetsTheTempoAndTheButtonBlinksOnceABeat()
    {
        Game.Start("Garage3D");
        // Clicking the bpm label opens the tempo panel. The slider's ends give 50 and 250 bpm, and
        // clicking the panel background closes it with the tempo saved.
        Do("click " + UI + "Metronome/bpm");
        Assert.True(Find("Canvas/Panel_Menu/BPMPanel").activeSelf);
        Do("slide Canvas/Panel_Menu/BPMPanel/BPMBG/Slider 0");
        Assert.Equal("50 bpm", Get<Text>(UI + "Metronome/bpm").text);
        Do("slide Canvas/Panel_Menu/BPMPanel/BPMBG/Slider 1", "click Canvas/Panel_Menu/BPMPanel");
        Assert.Equal("250 bpm", Get<Text>(UI + "Metronome/bpm").text);
        Assert.Equal(250, PlayerPrefabs_Utils.GetBPMValue());
        Assert.False(Find("Canvas/Panel_Menu/BPMPanel").activeSelf);

        // Counts changes to metronome_light while running the host in 0.03 s steps for 0.8 s of
        // wall time. At 250 bpm a beat lasts 60 / 250 = 0.24 s, so about three blinks fit, with
        // one more or less allowed.
        Image button = Get<Image>(UI + "Metronome");
        int lights = 0;
        string last = button.sprite.name;
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < 0.8)
        {
            Host.Run(0.03f);
            if (button.sprite.name != last && button.sprite.name == "metronome_light") lights++;
            last = button.sprite.name;
        }
        int beats = (int)(clock.Elapsed.TotalSeconds / 0.24);
        Assert.InRange(lights, beats - 1, beats + 1);

        // The button toggles the metronome. Off shows metronome_off, and switching on again leaves
        // that sprite.
        Do("click " + UI + "Metronome", "wait 0.3");
        Assert.Equal("metronome_off", button.sprite.name);
        Do("click " + UI + "Metronome", "wait 0.4");
        Assert.NotEqual("metronome_off", button.sprite.name);

        Game.Start("Garage3D");
        Assert.Equal("250 bpm", Get<Text>(UI + "Metronome/bpm").text);
        AssertNoErrors();
    }

    // ------------------------------------------------------------------ job 16: settings

    [Fact]
    public void VolumeSlidersAreSavedAndAppliedAndTheLockStopsScrolling()
    {
        Game.Start("BeatPad");
        // Volume sliders become controller 7 on the part's channel. For example, 0.5 gives 63 (0.5
        // × 127 truncated) on channel 0, and 0 gives 0 on channel 9.
        Do("click " + UI + "Button_Settings", "slide " + Volume + "TopKeyboard 0.5", "slide " + Volume + "Drum 0");
        Assert.Contains("SoundEngine: ControlChange channel 0 controller 7 value 63", Sounds);
        Assert.Equal("SoundEngine: ControlChange channel 9 controller 7 value 0", Sounds.Last());
        // The bottom keyboard is hidden here, so its 31 (0.25 × 127 truncated) is only saved and
        // nothing goes to channel 1.
        Do("slide " + Volume + "BottomKeyboard 0.25");
        Assert.Equal(31, PlayerPrefs.GetInt("volume_bottom_key"));
        Assert.DoesNotContain(Sounds, s => s.Contains("channel 1"));

        // With the lock on, the swipe that moved the keyboard to x 2 in the scroll test leaves it
        // at 0.
        Do("click " + Volume + "KeyboardLock", "click Canvas/Panel_Menu/SettingsPanel", "swipe 960 1000 216 0");
        Assert.Equal(1, PlayerPrefs.GetInt("KeyboardLock"));
        Assert.Equal(0f, Find("TopKeyboard").transform.position.x);

        // Showing the bottom keyboard sends its saved volume of 31 on channel 1.
        Do("click Canvas/BottomSwitcher/KeyboardToggle");
        Assert.Contains("SoundEngine: ControlChange channel 1 controller 7 value 31", Sounds);
        ClearLog();
        // Both drum pads are now hidden, so the drum volume is saved but not sent.
        Do("click " + UI + "Button_Settings", "slide " + Volume + "Drum 0.5");
        Assert.Equal(63, PlayerPrefs.GetInt("volume_drum"));
        Assert.Empty(Sounds);

        Game.Start("BeatPad");
        // After a restart the sliders show the saved values divided by 127, e.g. 63 / 127 ≈ 0.496.
        Assert.Equal(63 / 127f, Get<Slider>(Volume + "TopKeyboard").value, 4);
        Assert.True(Get<Toggle>(Volume + "KeyboardLock").isOn);
        AssertNoErrors();
    }

    // ------------------------------------------------------------------ job 18: cameras

    [Fact]
    public void RoomCameraMovesAndTurnsWithinTheWallsAndTheIntroEndShowsTheLock()
    {
        Game.Start("Garage3D");
        Transform camera = Find("MainCamera").transform;
        Assert.False(Find("Canvas/LockButton").activeSelf);
        // Each 100-pixel swipe moves the room camera by -0.1 on x. Forty more would reach -4.1,
        // but it stops at the wall at -3.5.
        Do("swipe 500 500 100 0");
        Assert.Equal(-0.1f, camera.position.x, 3);
        for (int i = 0; i < 40; i++) Do("swipe 500 500 100 0");
        Assert.Equal(-3.5f, camera.position.x, 3);
        // The vertical swipe leaves the camera pitched at 20 degrees, and the twist then turns it
        // about y.
        Do("swipe 500 500 0 100 2");
        Assert.Equal(20f, camera.eulerAngles.x, 2);
        Do("twist 30");
        Assert.NotEqual(0f, camera.eulerAngles.y, 1);

        // The CloseAnimation event puts the camera at its start pose and shows the lock button,
        // which was hidden at start.
        Do("event MainCamera CloseAnimation");
        Assert.Equal(new Vector3(0f, 1.6f, -3f), camera.position);
        Assert.True(Find("Canvas/LockButton").activeSelf);
        AssertNoErrors();
    }

    [Fact]
    public void StageCameraGlidesAfterGesturesAndStopsAtTheWalls()
    {
        Game.Start("StageScene");
        Transform camera = Find("MainCamera").transform;
        // After the fast swipe and the twist, the camera keeps gliding for the second of waiting.
        // It stops between -5.5 and -4.5 on x, with a yaw of 3 to 18 degrees.
        Do("swipe 500 500 3200 0", "twist 30", "wait 1");
        Assert.InRange(camera.position.x, -5.5f, -4.5f);
        Assert.InRange(camera.eulerAngles.y, 3f, 18f);
        AssertNoErrors();
    }

    [Fact]
    public void FocusCameraSwipesBetweenKitAndKeyboardAndPinchZooms()
    {
        Game.Start("ARMode");
        Transform camera = Find("MainCamera").transform;
        // The dot product of forward and the normalized direction to the object is the cosine of
        // the angle between them. A value over 0.999 means the camera looks almost straight at the
        // object.
        Func<string, float> facing = path => Vector3.Dot(camera.forward, (Find(path).transform.position - camera.position).normalized);
        Do("swipe 500 500 -100 0", "wait 0.1");
        Assert.True(facing("Keyboard") > 0.999f);
        // A pinch followed by 1.5 s of waiting leaves the camera 0.55 to 0.7 from the keyboard.
        Do("pinch 1000", "wait 1.5");
        Assert.InRange(Vector3.Distance(camera.position, Find("Keyboard").transform.position), 0.55f, 0.7f);
        Do("swipe 500 500 100 0", "wait 0.1");
        Assert.True(facing("ARDrumKit") > 0.999f);
        AssertNoErrors();
    }

    // ------------------------------------------------------------------ job 22: skins and sounds

    [Fact]
    public void DrumKitEventsSetTheSkinAndTheSound()
    {
        Game.Start("Garage3D");
        // The skin number picks the shells' material: 2 gives BlueSkin and 7 gives RedSkin. The
        // ride keeps its Cymbal material.
        Do("event DrumKit SetDrumKitSkin 2");
        Assert.Equal("BlueSkin", Get<MeshRenderer>("DrumKit/Snare").material.name);
        Assert.Equal("BlueSkin", Get<MeshRenderer>("DrumKit/BassTom").material.name);
        Assert.Equal("Cymbal", Get<MeshRenderer>("DrumKit/Ride").material.name);
        Do("event DrumKit SetDrumKitSkin 7");
        Assert.Equal("RedSkin", Get<MeshRenderer>("DrumKit/FloorTom").material.name);

        Do("event DrumKit SwitchDrumSound 3", "down DrumKit/Snare");
        // Of the last four sound lines, the first two are AllNotesOff and the load of program 3.
        // The snare touch comes after them, and its NoteOn is last.
        Assert.Equal(new[] { "SoundEngine: AllNotesOff", "SoundEngine: LoadMidiPlayer channel 9 bank 128 program 3" }, Sounds.Skip(Sounds.Length - 4).Take(2));
        Assert.Equal("SoundEngine: NoteOn channel 9 note 38 velocity 127 (bank 128 program 3)", Sounds.Last());
        AssertNoErrors();
    }
}
