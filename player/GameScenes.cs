// The game scenes: Garage3D, BeatPad, StageScene, ScoreScene and ARMode. Each has its instruments
// (a 3D kit with sticks, beat pads or the score mode's 2D kit; two keyboards), the recorder, the
// MIDI player and the shared game UI on "Canvas" (menu, loops, tunes, effects, settings...).
using System.Collections.Generic;
using System.Linq;
using HedgehogTeam.EasyTouch;
using Lean.Localization;
using Picker;
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes
{
    /// <summary>What a game scene's builder hands from one part to the next.</summary>
    sealed class Parts
    {
        /// <summary>
        /// Begin creates the recorder and the MIDI player first, so every instrument and the
        /// metronome built later can take them.
        /// </summary>
        public RecordDrumTuneAsMIDI recorder;
        public MidiPlayer midi;
        /// <summary>
        /// The kit is filled by each scene builder before GameUI, because the menu, settings and
        /// effects panels read it.
        /// </summary>
        public DrumkitController kit;
        /// <summary>
        /// Set by Keyboards3D or Keyboard2D before GameUI, because Settings and Octave read them.
        /// </summary>
        public KeyboardController top, bottom;
        /// <summary>
        /// GameUI sets these. Anything placed on the canvas, such as BeatPad's switchers or
        /// Garage3D's lock button, must be built after GameUI.
        /// </summary>
        public GameObject canvas, panelMenu, gameUI;
        /// <summary>
        /// Set in GameUI before SavePanel and ItemView, which both write to or read from the menu.
        /// </summary>
        public MenuController menu;
        /// <summary>
        /// Set in Loops just before ItemView runs, so every list item gets the panel.
        /// </summary>
        public LoopsPanel loops;
        public MetronomeController metronome;
        /// <summary>
        /// Finish hands the settings to the MIDI player as its volume control.
        /// </summary>
        public SettingsPanelController settings;
    }

    /// <summary>
    /// Keyboard styles: NoKeys builds keyboard controllers without keys, Keys3D builds animated
    /// keys, and Keys2D builds sprite keys.
    /// </summary>
    const int NoKeys = 0, Keys3D = 1, Keys2D = 2;

    static Parts Begin()
    {
        // The recorder and the MIDI player are scene roots.
        return new Parts
        {
            recorder = B.Add<RecordDrumTuneAsMIDI>(null, "Recorder"),
            midi = B.Add<MidiPlayer>(null, "MidiPlayer")
        };
    }

    /// <summary>
    /// Runs last, once every part exists. In ScoreScene no metronome is built, so the MIDI player's
    /// metronome stays null there.
    /// </summary>
    static void Finish(Parts g)
    {
        g.midi.drumkitController = g.kit;
        g.midi.topKeyboardController = g.top;
        g.midi.bottomKeyboardController = g.bottom;
        g.midi.metronomeController = g.metronome;
        g.midi.volumeController = g.settings;
    }

    static void Garage3D()
    {
        Parts g = Begin();
        // The camera sits 1.6 up and 3 back, looking down 15 degrees, with an intro animation
        // state.
        Camera camera = B.Camera("MainCamera", 0f, 1.6f, -3f, false);
        camera.transform.eulerAngles = new Vector3(15f, 0f, 0f);
        B.Animator(camera.gameObject, "CameraIntro");
        var cameraController = camera.gameObject.AddComponent<CameraController>();
        // Room returns floor, roof, left, right, back and front in that order, which the
        // assignments below follow.
        Transform[] walls = Room("Room", 4f, 3.5f, 5f);
        cameraController.floor = walls[0];
        cameraController.roof = walls[1];
        cameraController.LeftWall = walls[2];
        cameraController.RightWall = walls[3];
        cameraController.BackWall = walls[4];
        cameraController.FrontWall = walls[5];
        g.kit = Kit3D(g, "DrumKit");
        Keyboards3D(g, Keys3D);
        // Garage UI: the normal menu with metronome and octave controls. The lock button comes
        // after GameUI because it needs the canvas, and it starts hidden.
        GameUI(g, false, true, true);
        cameraController.LockButton = B.Button(g.canvas, "LockButton", null, false).gameObject;
        Finish(g);
    }

    /// <summary>
    /// Built like Garage3D, but with a different camera controller, a 6 by 6 by 6 stage, and no
    /// intro animation or lock button.
    /// </summary>
    static void StageScene()
    {
        Parts g = Begin();
        Camera camera = B.Camera("MainCamera", 0.264f, 2.06f, -2.54f, false);
        var cameraController = camera.gameObject.AddComponent<CameraMovementController>();
        Transform[] walls = Room("Stage", 6f, 6f, 6f);
        cameraController.floor = walls[0];
        cameraController.roof = walls[1];
        cameraController.LeftWall = walls[2];
        cameraController.RightWall = walls[3];
        cameraController.BackWall = walls[4];
        cameraController.FrontWall = walls[5];
        g.kit = Kit3D(g, "DrumKit");
        Keyboards3D(g, Keys3D);
        GameUI(g, false, true, true);
        Finish(g);
    }

    static void ARMode()
    {
        Parts g = Begin();
        Camera camera = B.Camera("MainCamera", 0f, 1.5f, -3f, false);
        var focus = camera.gameObject.AddComponent<CameraFocusController>();
        g.kit = Kit3D(g, "ARDrumKit");
        // Keyboards without keys; their root at (1.6, 0.9, -1.2) still serves as the camera's
        // keyboard focus target.
        GameObject keyboard = Keyboards3D(g, NoKeys);
        focus.DrumKitTarget = g.kit.transform;
        focus.KeyboardTarget = keyboard.transform;
        // No octave control here, because there are no keys to shift.
        GameUI(g, false, true, false);
        Finish(g);
    }

    static void BeatPad()
    {
        Parts g = Begin();
        // An orthographic camera ten units back looks at the two stacked halves: keyboards and
        // pads at y 2.5 and -2.5.
        B.Camera("MainCamera", 0f, 0f, -10f, true);
        var beatpad = B.Add<BeatpadController>(null, "BeatpadController");
        KeyboardScrollController topScroll, bottomScroll;
        // The top keyboard starts active and the bottom one starts hidden.
        g.top = Keyboard2D(g, "TopKeyboard", 0, 2.5f, true, out topScroll);
        g.bottom = Keyboard2D(g, "BottomKeyboard", 1, -2.5f, false, out bottomScroll);
        // The top pad starts hidden, and the bottom pad starts active. Each half therefore shows
        // one instrument. Only the bottom pad becomes g.kit, which the menu, settings and MIDI
        // player use.
        DrumkitController topPad = Pad2D(g, "TopBeatPad", 2.5f, false, false);
        g.kit = Pad2D(g, "BottomBeatPad", -2.5f, true, false);
        GameUI(g, false, true, true);

        beatpad.TopKeyboard = g.top.gameObject;
        beatpad.BottomKeyboard = g.bottom.gameObject;
        beatpad.TopBeatPad = topPad.gameObject;
        beatpad.BottomBeatPad = g.kit.gameObject;
        beatpad.TopKeyboardScrollController = topScroll;
        beatpad.BottomKeyboardScrollController = bottomScroll;
        Toggle keyboard1, drum1, keyboard2, drum2;
        // The switchers sit on the canvas at y 300 and -240. The top switcher starts with its
        // keyboard toggle on and the bottom one with its drum toggle on, matching the instruments
        // shown at start.
        beatpad.TopSwitcher = Switcher(g, "TopSwitcher", 300f, beatpad.TopKeyboard, beatpad.TopBeatPad, true, out keyboard1, out drum1);
        beatpad.BottomSwitcher = Switcher(g, "BottomSwitcher", -240f, beatpad.BottomKeyboard, beatpad.BottomBeatPad, false, out keyboard2, out drum2);
        beatpad.KeyboardToggle1 = keyboard1;
        beatpad.DrumToggle1 = drum1;
        beatpad.KeyboardToggle2 = keyboard2;
        beatpad.DrumToggle2 = drum2;
        // The small icons are kept in the order top keyboard, top drum, bottom keyboard, bottom
        // drum.
        beatpad.SmallIcons = new[] { keyboard1.gameObject, drum1.gameObject, keyboard2.gameObject, drum2.gameObject };
        Finish(g);
    }

    static void ScoreScene()
    {
        Parts g = Begin();
        Camera camera = B.Camera("MainCamera", 0f, 0f, -10f, true);
        // The score-mode pad leaves open hi-hat, cowbell, clap and cabasa without DrumControllers.
        g.kit = Pad2D(g, "DrumKit2D", -2.5f, true, true);
        // Keyboards without keys still give the settings, octave and MIDI player their keyboard
        // controllers.
        Keyboards3D(g, NoKeys);
        // Score-mode menu without metronome or octave. ScoreUI must follow it, because it casts
        // the menu to ScoreModeMenuController.
        GameUI(g, true, false, false);
        ScoreUI(g, camera);
        Finish(g);
    }

    // ------------------------------------------------------------------ world

    /// <summary>Floor, roof, left, right, back and front walls of a room around the origin.</summary>
    static Transform[] Room(string name, float halfWidth, float height, float halfDepth)
    {
        // The room's root stays at the origin. With Garage3D's values the walls sit at x -4 and 4
        // and z -5 and 5, and the roof at 3.5.
        GameObject room = B.Go(name);
        return new[]
        {
            B.Go("Floor", room, 0f, 0f, 0f).transform,
            B.Go("Roof", room, 0f, height, 0f).transform,
            B.Go("LeftWall", room, -halfWidth, 0f, 0f).transform,
            B.Go("RightWall", room, halfWidth, 0f, 0f).transform,
            B.Go("BackWall", room, 0f, 0f, -halfDepth).transform,
            B.Go("FrontWall", room, 0f, 0f, halfDepth).transform
        };
    }

    static DrumkitController Kit3D(Parts g, string name)
    {
        GameObject root = B.Go(name);
        // The AnimationController is given each piece's object, and the DrumkitController is given
        // the skins and sticks.
        var animation = root.AddComponent<AnimationController>();
        var kit = root.AddComponent<DrumkitController>();
        kit.recordController = g.recorder;
        kit.RedSkinMaterial = new Material("RedSkin");
        kit.BlackSkinMaterial = new Material("BlackSkin");
        kit.BlueSkinMaterial = new Material("BlueSkin");
        kit.GreenSkinMaterial = new Material("GreenSkin");
        var skins = new List<MeshRenderer>();
        // Each piece gets an Idle state plus its own states, a mesh renderer and a DrumController
        // with its note number. Only drums, not cymbals, go into the skin list.
        GameObject piece(string n, int note, float x, float y, float z, bool drum, string[] states)
        {
            GameObject p = B.Go(n, root, x, y, z);
            B.Animator(p, new[] { "Idle" }.Concat(states).ToArray());
            var renderer = p.AddComponent<MeshRenderer>();
            // Each cymbal gets its own "Cymbal" material and stays out of SkinRenders, so a skin
            // change leaves cymbals alone.
            renderer.material = drum ? kit.RedSkinMaterial : new Material("Cymbal");
            if (drum) skins.Add(renderer);
            p.AddComponent<DrumController>().DrumNoteID = note;
            return p;
        }
        animation.BassTom = piece("BassTom", 35, 0.2f, 0.4f, -0.9f, true, new[] { "BassTomAnimation" });
        animation.Snare = piece("Snare", 38, -0.15f, 0.8f, -1.5f, true, new[] { "Snare_Animation" });
        // Rim is a child of the snare with its own note, a second hit zone on the same drum.
        Pad(animation.Snare, "Rim", 37);
        animation.Hi_Hat = piece("Hi_Hat", 42, -0.4f, 1.35f, -1.8f, false,
            new[] { "Hi_HatAnimation_Close_HH", "Hi_HatAnimation_Open_HH", "Hi_HatAnimation_PEDAL_HH" });
        // The open and pedal hi-hat are child hit zones of the hi-hat piece, each with its own
        // note.
        Pad(animation.Hi_Hat, "Open", 46);
        Pad(animation.Hi_Hat, "Pedal", 44);
        animation.BassTom_lefttom = piece("LeftTom", 50, -0.02f, 1.25f, -1.0f, true, new[] { "LeftSmallTom_Animation" });
        animation.BassTom_Righttom = piece("RightTom", 47, 0.55f, 1.25f, -1.0f, true, new[] { "RightSmallTom_Animation" });
        animation.FloorTom = piece("FloorTom", 43, 0.7f, 0.8f, -1.4f, true, new[] { "FloorTom_Animation" });
        animation.Splash = piece("Splash", 49, -0.25f, 1.6f, -1.3f, false, new[] { "Splash_Animation" });
        animation.Ride = piece("Ride", 51, 0.7f, 1.65f, -1.4f, false, new[] { "Ride_Aniamtion" });
        kit.SkinRenders = skins.ToArray();
        // Hand 0 is the left stick and hand 1 the right; both sticks hang under the kit root.
        kit.LeftDrumStickCon = Stick(root, "LeftStick", 0);
        kit.RightDrumStickCon = Stick(root, "RightStick", 1);
        return kit;
    }

    static void Pad(GameObject parent, string name, int note)
    {
        B.Go(name, parent).AddComponent<DrumController>().DrumNoteID = note;
    }

    static DrumStickController Stick(GameObject parent, string name, int hand)
    {
        GameObject stick = B.Go(name, parent);
        // Each stick animator has three states in the order given.
        B.Animator(stick, "DrumSticknormal", "DrumStick", "SIDE_STICK");
        var controller = stick.AddComponent<DrumStickController>();
        controller.HandType = hand;
        return controller;
    }

    /// <summary>Twelve tiles in their dim colours; in score mode the tiles without a score lane
    /// (open hi-hat, cowbell, clap, cabasa) are not pads.</summary>
    static DrumkitController Pad2D(Parts g, string name, float y, bool active, bool score)
    {
        GameObject root = B.Go(name, null, 0f, y);
        var animation = root.AddComponent<BeatpadAnimationController>();
        var kit = root.AddComponent<DrumkitController>();
        kit.recordController = g.recorder;
        // count rises with each tile call, so call order fixes the layout. The first six tiles
        // form the row at y 1.2 and the next six the row at -1.2, with x = -7.5 + 3 × (i mod 6).
        // The eighth tile, Snare at i = 7, lands at (-4.5, -1.2).
        int count = 0;
        SpriteRenderer tile(string n, int note, int color, bool pad)
        {
            int i = count++;
            GameObject t = B.Go(n, root, -7.5f + (i % 6) * 3f, i < 6 ? 1.2f : -1.2f);
            var renderer = t.AddComponent<SpriteRenderer>();
            renderer.sprite = B.Sp("pad");
            // The tile colour comes from BeatpadAnimationController.getHexColor applied to the
            // given value.
            renderer.color = BeatpadAnimationController.getHexColor(color);
            // Tiles built with pad false keep their sprite and animation slot but get no
            // DrumController.
            if (pad) t.AddComponent<DrumController>().DrumNoteID = note;
            return renderer;
        }
        animation.CrashSplashRender = tile("CrashSplash", 49, 0x593E37, true);
        animation.RideRender = tile("Ride", 51, 0x5A3E4D, true);
        animation.HighTomRender = tile("HighTom", 50, 0x59533B, true);
        animation.MidTomRender = tile("MidTom", 47, 0x36563F, true);
        animation.LowTomRender = tile("LowTom", 43, 0x2A565F, true);
        animation.OpenHHRender = tile("OpenHH", 46, 0x5A3135, !score);
        animation.ClosedHHRender = tile("ClosedHH", 42, 0x5A3135, true);
        animation.SnareRender = tile("Snare", 38, 0x2A565F, true);
        animation.BassRender = tile("Bass", 35, 0x5A3E4D, true);
        animation.CowbellRender = tile("Cowbell", 56, 0x36563F, !score);
        animation.ClapRender = tile("Clap", 39, 0x59533B, !score);
        animation.CabasaRender = tile("Cabasa", 69, 0x593E37, !score);
        // Deactivated only after all tiles exist, so the inactive kit is complete.
        if (!active) root.SetActive(false);
        return kit;
    }

    static KeyboardController Keyboard(Parts g, string name, GameObject parent, int type, float y, int style)
    {
        GameObject root = B.Go(name, parent, 0f, y);
        var keyboard = root.AddComponent<KeyboardController>();
        keyboard.keyboard_type = type;
        keyboard.recordController = g.recorder;
        // Ten tag sprites named C0 to C9; the loop below uses indexes 2 to 7.
        keyboard.TagSprites = B.Sps("C", 10);
        var tags = new List<SpriteRenderer>();
        int white = 0;
        // Sixty-one keys, five octaves plus one. With NoKeys the loop never runs, and KeyTags ends
        // up empty.
        for (int i = 0; style != NoKeys && i < 61; i++)
        {
            // Black keys are semitones 1, 3, 6, 8 and 10 of each octave counted from C.
            bool black = new[] { 1, 3, 6, 8, 10 }.Contains(i % 12);
            // x follows the count of white keys so far, 0.7 apart, and black keys sit half a step
            // back, higher and slightly in front. Key 0 lands at -8.5, key 1 (black) at -8.15 and
            // key 2 at -7.8. The last white key, the 36th, lands at 16.
            GameObject k = B.Go("Key" + i, root, -8.5f + (black ? white - 0.5f : white) * 0.7f, black ? 0.4f : 0f, black ? -0.01f : 0f);
            if (!black) white++;
            var key = k.AddComponent<Key>();
            if (style == Keys3D)
            {
                B.Animator(k, "KeyIdle");
            }
            else
            {
                key.KeyUpSprite2D = B.Sp(black ? "black_key" : "white_key");
                key.KeyDownSprite2D = B.Sp(black ? "black_key_down" : "white_key_down");
                k.AddComponent<SpriteRenderer>().sprite = key.KeyUpSprite2D;
            }
            // Every C, at keys 0, 12, 24, 36, 48 and 60, gets a tag 0.8 below. Key 60 uses tag
            // sprite 2 + 5, which is C7.
            if (i % 12 == 0)
            {
                var tag = B.Go("Tag", k, 0f, -0.8f).AddComponent<SpriteRenderer>();
                tag.sprite = keyboard.TagSprites[2 + i / 12];
                tags.Add(tag);
            }
        }
        keyboard.KeyTags = tags.ToArray();
        return keyboard;
    }

    static GameObject Keyboards3D(Parts g, int style)
    {
        // The top keyboard sits 0.15 above the bottom one under a root at (1.6, 0.9, -1.2).
        // Keyboard type 0 is the top and 1 the bottom.
        GameObject root = B.Go("Keyboard", null, 1.6f, 0.9f, -1.2f);
        g.top = Keyboard(g, "TopKeyboard", root, 0, 0.15f, style);
        g.bottom = Keyboard(g, "BottomKeyboard", root, 1, 0f, style);
        return root;
    }

    /// <summary>A beat-pad scene keyboard: scrolled sideways by one-finger swipes that start
    /// between its two marker lines.</summary>
    static KeyboardController Keyboard2D(Parts g, string name, int type, float y, bool active, out KeyboardScrollController scroll)
    {
        KeyboardController keyboard = Keyboard(g, name, null, type, y, Keys2D);
        GameObject root = keyboard.gameObject;
        scroll = root.AddComponent<KeyboardScrollController>();
        // The marker lines sit 2.3 above and below the keyboard's centre.
        scroll.TopLine = B.Go("TopLine", root, 0f, 2.3f).transform;
        scroll.BottomLine = B.Go("BottomLine", root, 0f, -2.3f).transform;
        // A persistent listener sends the keyboard's swipes to the scroll controller's OnSwipe.
        root.AddComponent<QuickSwipe>().onSwipeAction.On(scroll, "OnSwipe");
        // Deactivated last, after the scroll parts are attached.
        if (!active) root.SetActive(false);
        return keyboard;
    }

    static RectTransform Switcher(Parts g, string name, float y, GameObject keyboard, GameObject pad, bool keyboardOn,
        out Toggle keyboardToggle, out Toggle drumToggle)
    {
        // Switchers sit at x -880 on the canvas, beside the left edge.
        GameObject root = B.Go(name, g.canvas, -880f, y);
        var switcher = root.AddComponent<SwitcherController>();
        switcher.Keyboard = keyboard;
        switcher.Beatpad = pad;
        // The toggle group keeps the two toggles exclusive.
        var group = root.AddComponent<ToggleGroup>();
        keyboardToggle = B.Toggle(root, "KeyboardToggle", keyboardOn, group);
        drumToggle = B.Toggle(root, "DrumToggle", !keyboardOn, group);
        // Only the keyboard toggle has a listener; the drum toggle has none of its own.
        keyboardToggle.onValueChanged.On(switcher, "OnValueChange");
        return (RectTransform)root.transform;
    }

    // ------------------------------------------------------------------ game UI

    static void GameUI(Parts g, bool score, bool metronome, bool octave)
    {
        // Every game scene's UI hangs under Canvas/Panel_Menu/GameUI, the paths the commands use.
        g.canvas = B.Go("Canvas");
        g.panelMenu = B.Go("Panel_Menu", g.canvas);
        // Score mode gets ScoreModeMenuController in place of MenuController; ScoreUI later fills
        // its extra fields.
        MenuController menu = score ? g.panelMenu.AddComponent<ScoreModeMenuController>() : g.panelMenu.AddComponent<MenuController>();
        g.menu = menu;
        g.gameUI = B.Go("GameUI", g.panelMenu);
        menu.GameUI = g.gameUI;
        menu.drumkitController = g.kit;
        menu.Button_Return = B.Button(g.gameUI, "Button_Return");
        menu.Button_Loops = B.Button(g.gameUI, "Button_Loops");
        menu.Button_Tune = B.Button(g.gameUI, "Button_Tune");
        menu.Button_Record = B.Button(g.gameUI, "Button_Record");
        menu.suspendSprite = B.Sp("record_suspend");
        menu.OverSprite = B.Sp("record_over");
        // B.Button gave the record button a sprite named after it; it is replaced by the over
        // sprite at start.
        menu.Button_Record.image.sprite = menu.OverSprite;
        // The recording timer reads "00:00" and stays hidden at first.
        B.Text(menu.Button_Record.gameObject, "Time", "00:00", false);
        menu.Button_Effect = B.Button(g.gameUI, "Button_Effect");
        menu.Button_Help = B.Button(g.gameUI, "Button_Help");
        GameObject help = B.Go("HelpTexts", g.gameUI);
        // Five hidden help texts, Help0 to Help4, follow the order of the five buttons above:
        // Return, Loops, Tune, Record and Effect.
        menu.helpTexts = new[] { "Back to the menu", "Loops and songs", "Instruments", "Record", "Effects" }
            .Select((text, i) => B.Text(help, "Help" + i, text, false).gameObject).ToArray();
        menu.SubscribePanelPrefab = SubscribePanel();

        // Settings is always built, so the MIDI player always gets a volume controller; metronome
        // and octave depend on the scene.
        Settings(g);
        if (metronome) Metronome(g);
        if (octave) Octave(g);
        FX(g);
        SavePanel(g);
        // The effects panel is found by name, so FX must run before this line and keep the name
        // "FXPanel".
        menu.FXPanel = g.gameUI.transform.Find("FXPanel").gameObject;
        // Loops runs after the menu and its save panel exist, because its list items take g.menu.
        menu.LoopsPanel = Loops(g).gameObject;
        menu.TunePanel = Tunes(g);
    }

    static void Settings(Parts g)
    {
        Button open = B.Button(g.gameUI, "Button_Settings");
        // The settings controller lives on its own open button.
        var settings = open.gameObject.AddComponent<SettingsPanelController>();
        // The settings panel is a hidden dim panel on Panel_Menu, outside GameUI.
        settings.SettingsPanel = B.Panel(g.panelMenu, "SettingsPanel");
        GameObject box = B.Go("Volume", settings.SettingsPanel.gameObject);
        // The volume sliders start at 0.
        settings.TopKeyboardSlider = B.Slider(box, "TopKeyboard");
        settings.BottomKeyboardSlider = B.Slider(box, "BottomKeyboard");
        settings.DrumSlider = B.Slider(box, "Drum");
        settings.KeyboardLockToggle = B.Toggle(box, "KeyboardLock", false, null, "Lock keyboards");
        settings.TopKeyboardController = g.top;
        settings.BottomKeyboardController = g.bottom;
        settings.mDrumkitController = g.kit;
        g.settings = settings;
    }

    static void Metronome(Parts g)
    {
        Button button = B.Button(g.gameUI, "Metronome");
        var metronome = button.gameObject.AddComponent<MetronomeController>();
        // The bpm label reads "120 bpm" and is itself a button whose target graphic is the text.
        Text bpm = B.Text(button.gameObject, "bpm", "120 bpm");
        bpm.gameObject.AddComponent<Button>().targetGraphic = bpm;
        Button panel = B.Panel(g.panelMenu, "BPMPanel");
        // The BPM slider sits on its background image inside a hidden dim panel.
        B.Slider(B.Image(panel.gameObject, "BPMBG", "bpm_bg").gameObject, "Slider");
        metronome.BPMPanel = panel.gameObject;
        // The metronome sprites are stored in the order light, dark, off.
        metronome.BPM_Sprites = new[] { B.Sp("metronome_light"), B.Sp("metronome_dark"), B.Sp("metronome_off") };
        metronome.mRecorder = g.recorder;
        g.metronome = metronome;
    }

    static void Octave(Parts g)
    {
        // The octave plus and minus buttons shift both keyboards.
        var octave = B.Add<OctaveController>(g.gameUI, "Octave");
        octave.mPlusBtn = B.Button(octave.gameObject, "Plus");
        octave.mMinusBtn = B.Button(octave.gameObject, "Minus");
        octave.mTopKeyboards = g.top;
        octave.mBottomKeyboards = g.bottom;
    }

    /// <summary>The effects panel: a switch, a slider and two knobs for each effect. The knobs'
    /// order under the panel is the order of FXPanel's knob handlers.</summary>
    static void FX(Parts g)
    {
        // The effects panel is a hidden dim panel under GameUI. Each effect group holds an off
        // toggle, a slider and two knobs, all wired by persistent listeners.
        GameObject panel = B.Panel(g.gameUI, "FXPanel").gameObject;
        var fx = panel.AddComponent<FXPanel>();
        fx.drumkitController = g.kit;
        GameObject distortion = B.Go("Distortion", panel);
        fx.Distortion_Toggle = B.Toggle(distortion, "Toggle", false);
        fx.Distortion_Toggle.onValueChanged.On(fx, "OnDistortionToggleChange");
        fx.Distortion_Intensity_Edget_Slider = B.Slider(distortion, "Edge");
        fx.Distortion_Intensity_Edget_Slider.onValueChanged.On(fx, "OnDistortion_footSlider_ValueChange");
        // Knob writes each knob's value text straight into the FXPanel field through the out
        // parameter.
        fx.Distortion_BandWidth_circle_Image = Knob(distortion, "BandWidth", out fx.Distortion_EQBandWidth_Text);
        fx.Distortion_LowPassCutOff_circle_Image = Knob(distortion, "LowPassCutOff", out fx.Distortion_LowPassCutOff_Text);
        GameObject reverb = B.Go("Reverb", panel);
        fx.Reverb_Toggle = B.Toggle(reverb, "Toggle", false);
        fx.Reverb_Toggle.onValueChanged.On(fx, "OnReverbToggleValueChange");
        fx.Reverb_footSlider = B.Slider(reverb, "Mix");
        fx.Reverb_footSlider.onValueChanged.On(fx, "OnReverb_footSlider_ValueChange");
        fx.Reverb_Time_circle_Image = Knob(reverb, "Time", out fx.ReverbTime_Text);
        fx.Reverb_HighFreqRatio_circle_Image = Knob(reverb, "HighFreqRatio", out fx.ReverbHighFreqRatioText);
        GameObject echo = B.Go("Echo", panel);
        fx.Echo_Toggle = B.Toggle(echo, "Toggle", false);
        fx.Echo_Toggle.onValueChanged.On(fx, "OnEchoToggleValueChange");
        fx.Echo_footSlider = B.Slider(echo, "WetDry");
        fx.Echo_footSlider.onValueChanged.On(fx, "OnEcho_footSlider_ValueChange");
        fx.Echo_Delay_circle_Image = Knob(echo, "Delay", out fx.EchoDealy_Text);
        fx.Echo_Feedback_circle_Image = Knob(echo, "Feedback", out fx.EchoFeedback_Text);
    }

    static Image Knob(GameObject parent, string name, out Text text)
    {
        // Each knob is a "knob" image with a rotate controller. Its empty value text is a sibling
        // named after it plus "Text", so knobs and texts alternate under the group.
        Image knob = B.Image(parent, name, "knob");
        knob.gameObject.AddComponent<UIcircleRotateController>();
        text = B.Text(parent, name + "Text", "");
        return knob;
    }

    static void SavePanel(Parts g)
    {
        // The save panel hangs on Panel_Menu and starts hidden.
        GameObject panel = B.Go("SavePanel", g.panelMenu, false);
        GameObject bg = B.Image(panel, "SaveBG", "save_bg").gameObject;
        var input = B.Image(bg, "InputField", "input").gameObject.AddComponent<InputField>();
        // The input field's placeholder and text are its own children, both empty.
        input.placeholder = B.Text(input.gameObject, "Placeholder", "");
        input.textComponent = B.Text(input.gameObject, "Text", "");
        // The Cancel and Save labels let the commands reach these buttons as "@Cancel" and
        // "@Save".
        g.menu.CancelButton = B.Button(bg, "CancelBtn", "Cancel");
        g.menu.SaveButton = B.Button(bg, "SaveBtn", "Save");
        g.menu.SavePanel = panel;
    }

    // ------------------------------------------------------------------ loops panel

    static LoopsPanel Loops(Parts g)
    {
        // The loops panel hangs on the canvas, hidden, with an animator but no controller.
        GameObject root = B.Go("LoopsPanel", g.canvas, false);
        B.Animator(root);
        var panel = root.AddComponent<LoopsPanel>();
        g.loops = panel;
        B.Button(root, "BackBtn").Wire(panel, "OnBackBtnClick");
        // The focus orange is the same value as the songs action bar's.
        panel.FocusColor = new Color(0.98f, 0.48f, 0.06f);
        panel.NormalColor = Color.white;
        panel.LoopsNormalSprite = B.Sp("loops_normal");
        panel.LoopsFocusSprite = B.Sp("loops_focus");
        panel.RecordNormalSprite = B.Sp("record_normal");
        panel.RecordFocusSprite = B.Sp("record_focus");
        panel.SongsNormalSprite = B.Sp("songs_normal");
        panel.SongsFocusSprite = B.Sp("songs_focus");
        panel.StorageNormalSprite = B.Sp("storage_normal");
        panel.StorageFocusSprite = B.Sp("storage_focus");
        GameObject tabs = B.Go("Tabs", root);
        // The Loops tab starts focused with the focus icon and focus-coloured label; the other
        // tabs start with normal icons.
        panel.LoopButton = Tab(tabs, "LoopsTab", "Loops", panel, "OnLoops", panel.LoopsFocusSprite, out panel.LoopIcon);
        // Find("Text") relies on B.Button naming its label child "Text".
        panel.LoopButton.transform.Find("Text").GetComponent<Text>().color = panel.FocusColor;
        panel.RecordButton = Tab(tabs, "RecordTab", "Record", panel, "OnRecord", panel.RecordNormalSprite, out panel.RecordIcon);
        panel.SongsButton = Tab(tabs, "SongsTab", "Songs", panel, "OnSongs", panel.SongsNormalSprite, out panel.SongsIcon);
        panel.StorageButton = Tab(tabs, "StorageTab", "Storage", panel, "OnStorage", panel.StorageNormalSprite, out panel.StorageIcon);

        // Two item prefabs are shared by all pages. The plain item serves loops, record, featured,
        // collection and storage, and the hot item serves the two hottest pages. ItemView reads
        // g.loops, so it must follow the assignment above.
        GameObject item = ItemView(g, false);
        GameObject hotItem = ItemView(g, true);

        var loops = B.Add<LoopsPage>(root, "LoopsPage");
        loops.ItemView = item;
        loops.loopsPanel = panel;
        loops.PageBg = B.Sp("page_bg");
        GameObject genres = B.Go("Genres", loops.gameObject);
        loops.buttons = new List<GameObject>();
        foreach (string genre in new[] { "Rock", "Country", "Blues", "Jazz", "RnB", "Electronic" })
        {
            // Each genre is a genre_bg image with a text label.
            Image button = B.Image(genres, genre, "genre_bg");
            // Genre backgrounds start as fully transparent orange.
            button.color = new Color(0.98f, 0.48f, 0.06f, 0f);
            B.Text(button.gameObject, "Text", genre);
            loops.buttons.Add(button.gameObject);
        }
        // The loops page stays active while the record and storage pages start hidden, so Loops is
        // the page shown first.
        loops.scrollRect = B.ScrollView(loops.gameObject, out loops.Content);
        panel.loopsPage = loops;

        var record = B.Add<RecordPage>(root, "RecordPage", false);
        record.ItemView = item;
        record.loopsPanel = panel;
        record.scrollRect = B.ScrollView(record.gameObject, out record.Content);
        panel.recordPage = record;

        panel.songsPage = Songs(root, item, hotItem);

        var storage = B.Add<StoragePage>(root, "StoragePage", false);
        storage.ItemView = item;
        storage.loopsPanel = panel;
        storage.itemMidImage = B.Sp("item_mid");
        storage.itemDirImage = B.Sp("item_dir");
        storage.scrollRect = B.ScrollView(storage.gameObject, out storage.Content);
        panel.storagePage = storage;
        return panel;
    }

    static Button Tab(GameObject parent, string name, string label, Object target, string method, Sprite icon, out Image image)
    {
        // The label button is wired to the tab's handler; the Icon image is added after the label,
        // so the children run Text, then Icon.
        Button tab = B.Button(parent, name, label).Wire(target, method);
        image = B.Image(tab.gameObject, "Icon");
        image.sprite = icon;
        return tab;
    }

    /// <summary>A list item: the file or song name, a play (or collect) icon whose tap goes to
    /// the item, and the lock or video-ad mark; hottest items show a title and the author.</summary>
    static GameObject ItemView(Parts g, bool hot)
    {
        // Items are built as hidden roots and handed to Host.MakePrefab, whose return value is
        // what the pages get.
        GameObject view = B.Go(hot ? "HotItem" : "Item", null, false);
        view.AddComponent<Image>().sprite = B.Sp("item_bg");
        // The item's own Button has no target graphic and no listener here.
        view.AddComponent<Button>();
        var item = view.AddComponent<Item>();
        // Loops, midi and menu must all be set on g before ItemView runs.
        item.loopsPanel = g.loops;
        item.MidiPlayer = g.midi;
        item.menuController = g.menu;
        if (hot)
        {
            B.Text(view, "Title", "");
            Text author = B.Text(view, "AuthorName", "");
            // The author line is localized under the phrase "author_name", with "{0}" as the
            // fallback.
            LeanLocalizedText localized = author.gameObject.AddComponent<LeanLocalizedText>();
            localized.PhraseName = "author_name";
            localized.FallbackText = "{0}";
        }
        else
        {
            B.Text(view, "Text", "");
            // Plain items carry a hidden new tag and a hidden storage image.
            B.Image(view, "NewTag", "new_tag", false);
            B.Image(view, "StorageImage", null, false);
        }
        // The lock image starts hidden with no sprite; the lock and video-ad sprites are kept for
        // it.
        item.VipLockImage = B.Image(view, "VipLock", null, false);
        item.LockSprite = B.Sp("vip_lock");
        item.VideoAdSprite = B.Sp("video_ad");
        item.playOrCollection = B.Image(view, "Play", "play");
        // A tap on the play icon goes to OnCollectSongToSQLiter on the item.
        item.playOrCollection.gameObject.AddComponent<Button>().Wire(item, "OnCollectSongToSQLiter");
        item.playIcon = B.Sp("play");
        item.collectIcon = B.Sp("collect");
        item.collectedIcon = B.Sp("collected");
        return Host.MakePrefab(view);
    }

    static GameObject Songs(GameObject parent, GameObject item, GameObject hotItem)
    {
        // The songs page starts hidden inside the loops panel.
        GameObject root = B.Go("SongsPage", parent, false);
        var bar = root.AddComponent<SongsPageActionbar>();
        GameObject tabs = B.Go("Actionbar", root);
        bar.featureBg = B.Button(tabs, "Feature", "Featured").Wire(bar, "OnFeature").gameObject;
        bar.hotBg = B.Button(tabs, "Hot", "Hot").Wire(bar, "OnHot").gameObject;
        bar.hotMonthBg = B.Button(tabs, "HotMonth", "Hot this month").Wire(bar, "OnHotMonth").gameObject;
        // The collection tab has no label; its Icon child switches between the select and unselect
        // sprites.
        Button collection = B.Button(tabs, "Collection").Wire(bar, "onCollection");
        bar.collectionUnSelectSprite = B.Sp("collection_unselect");
        bar.collectionSelectSprite = B.Sp("collection_select");
        bar.collectionImage = B.Image(collection.gameObject, "Icon");
        bar.collectionImage.sprite = bar.collectionUnSelectSprite;
        bar.FocusColor = new Color(0.98f, 0.48f, 0.06f);
        bar.NormalColor = Color.white;

        // The featured page is the only songs page active at start.
        var feature = B.Add<SongsPage>(root, "FeaturePage");
        feature.ItemView = item;
        feature.scrollRect = B.ScrollView(feature.gameObject, out feature.Content);
        bar.feature = feature.gameObject;
        // The hottest pages take type 1 for all-time hot and type 2 for this month.
        bar.hot = Hottest(root, "HotPage", 1, hotItem);
        bar.hotMonth = Hottest(root, "HotMonthPage", 2, hotItem);

        var favourites = B.Add<CollectionPage>(root, "CollectionPage", false);
        favourites.ItemView = item;
        // The collection page gets the featured page as its songs page.
        favourites.songsPage = feature;
        favourites.scrollRect = B.ScrollView(favourites.gameObject, out favourites.Content);
        bar.collection = favourites.gameObject;
        return root;
    }

    /// <summary>A page of the hottest songs; its scrollbar at the bottom asks for the next page.</summary>
    static GameObject Hottest(GameObject parent, string name, int type, GameObject item)
    {
        // Each hottest page starts hidden.
        var page = B.Add<HottestHistoryPage>(parent, name, false);
        page.TypeHot = type;
        page.ItemView = item;
        page.scrollRect = B.ScrollView(page.gameObject, out page.Content);
        page.scrollbar = B.Add<Scrollbar>(page.gameObject, "Scrollbar");
        // The scrollbar becomes the scroll view's vertical scrollbar.
        page.scrollRect.verticalScrollbar = page.scrollbar;
        // A hidden loading image is shown while the next page loads.
        B.Image(page.gameObject, "loadingAnimation", "loading1", false);
        return page.gameObject;
    }

    // ------------------------------------------------------------------ tunes panel

    static GameObject Tunes(Parts g)
    {
        // The tunes panel hangs on the canvas, hidden, with an animator but no controller.
        GameObject root = B.Go("TunesPanel", g.canvas, false);
        B.Animator(root);
        var tunes = root.AddComponent<TunesPanel>();
        B.Button(root, "BackBtn").Wire(tunes, "OnBackBtnClick");
        GameObject toggles = B.Go("Toggles", root);
        var group = toggles.AddComponent<ToggleGroup>();
        // Drums start selected; each toggle has its own handler, and the group keeps one on.
        B.Toggle(toggles, "Drum", true, group, "Drums").onValueChanged.On(tunes, "OnDrumToggleValueChanged");
        B.Toggle(toggles, "TopKey", false, group, "Top keyboard").onValueChanged.On(tunes, "OnTopKeyToggleValueChanged");
        B.Toggle(toggles, "BottomKey", false, group, "Bottom keyboard").onValueChanged.On(tunes, "OnBottomKeyToggleValueChanged");

        // Eight images per instrument, drum_kit_0 to 7 and keyboard_0 to 7.
        tunes.DrumImages = B.Sps("drum_kit_", 8);
        tunes.KeyboardImages = B.Sps("keyboard_", 8);
        tunes.SelectPoint = B.Sp("point_select");
        tunes.UnselectPoint = B.Sp("point_unselect");
        var picker = B.Add<PickerScrollRect>(root, "Picker");
        GameObject content = B.Go("Content", picker.gameObject);
        picker.content = (RectTransform)content.transform;
        // The picker's scroll-to-item event goes to the tunes panel; the scrollto command triggers
        // it.
        picker.onScrollToItem.On(tunes, "OnPickerSrollToItem");
        tunes.mTuneItems = new GameObject[8];
        GameObject tips = B.Go("Tips", root);
        tunes.Tips = new Image[8];
        // The eight tune items start with drum art, a disabled outline, a hidden lock and the
        // label "SELECT".
        for (int i = 0; i < 8; i++)
        {
            Image image = B.Image(content, "Tune" + i);
            image.sprite = tunes.DrumImages[i];
            image.gameObject.AddComponent<Outline>().enabled = false;
            // The picker index matches the item's place in mTuneItems and Tips.
            image.gameObject.AddComponent<PickerItem>().index = i;
            B.Image(image.gameObject, "Lock", "lock", false);
            B.Text(image.gameObject, "Text", "SELECT");
            tunes.mTuneItems[i] = image.gameObject;
            tunes.Tips[i] = B.Image(tips, "Tip" + i);
            // Only the first tip starts on the select point.
            tunes.Tips[i].sprite = i == 0 ? tunes.SelectPoint : tunes.UnselectPoint;
        }
        return root;
    }

    // ------------------------------------------------------------------ score mode

    static void ScoreUI(Parts g, Camera camera)
    {
        // The cast throws unless GameUI built a ScoreModeMenuController, which happens only with
        // score true.
        var menu = (ScoreModeMenuController)g.menu;
        GameObject ui = g.panelMenu;
        menu.mMainCamera = camera;
        // The closed hi-hat tile is found by the name Pad2D gave it.
        menu.HighHatDrumController = g.kit.transform.Find("ClosedHH").GetComponent<DrumController>();

        var scores = B.Add<ScoresController>(g.canvas, "ScoreLane");
        menu.mScoreController = scores;
        scores.mMidiPlayer = g.midi;
        scores.mDrumkitController = g.kit;
        scores.TargetRect = B.Image(scores.gameObject, "TargetRect", "target");
        // The target area is blue at 30% opacity; the missed area starts as fully transparent red.
        scores.TargetRect.color = new Color(90f / 255, 152f / 255, 241f / 255, 0.3f);
        scores.MissedRect = B.Image(scores.gameObject, "MissedRect", "missed");
        scores.MissedRect.color = new Color(1f, 0f, 0f, 0f);

        // The measure line is built as a root and made a prefab. The explosion stays an object
        // under ScoreLane.
        GameObject measure = B.Go("MeasureLine");
        measure.AddComponent<MeasureLine>();
        measure.AddComponent<Image>().sprite = B.Sp("measure_line");
        scores.MeasureLinePrefab = Host.MakePrefab(measure);
        GameObject explosion = B.Go("BallExplotion", scores.gameObject);
        explosion.AddComponent<Image>().sprite = B.Sp("explosion");
        B.Animator(explosion, "Idle", "Explode");
        scores.BallExplotionPrefab = explosion;

        var pool = B.Add<NoteScorePool>(g.canvas, "NoteScorePool");
        // The note prefab has two images, the note ball and its tail.
        GameObject note = B.Go("NoteScore");
        var noteScore = note.AddComponent<NoteScore>();
        noteScore.noteIamge = B.Image(note, "Note");
        noteScore.tailImage = B.Image(note, "Tail");
        pool.NoteScorePrefab = Host.MakePrefab(note);
        // The pool holds a ball sprite and a tail sprite for each of six lanes.
        pool.BassSprite = B.Sp("ball_bass");
        pool.SnareSprite = B.Sp("ball_snare");
        pool.RideSprite = B.Sp("ball_ride");
        pool.SplashSprite = B.Sp("ball_splash");
        pool.HHSprite = B.Sp("ball_hihat");
        pool.TomSprite = B.Sp("ball_tom");
        pool.BassTailSprite = B.Sp("tail_bass");
        pool.SnareTailSprite = B.Sp("tail_snare");
        pool.RideTailSprite = B.Sp("tail_ride");
        pool.SplashTailSprite = B.Sp("tail_splash");
        pool.HHTailSprite = B.Sp("tail_hihat");
        pool.TomTailSprite = B.Sp("tail_tom");
        scores.mNoteScorePool = pool;

        // The score panel shows the score starting at "0", a progress slider and a pause button
        // hidden at first.
        GameObject scorePanel = B.Go("ScorePanel", ui);
        B.Animator(scorePanel);
        menu.ScorePanel = scorePanel;
        scores.mScoreText = B.Text(scorePanel, "Score", "0");
        scores.mProgressBar = B.Slider(scorePanel, "Progress");
        menu.PauseBtn = B.Button(scorePanel, "PauseBtn", null, false);

        // The idle panel with the songbook button is active at start; the pause panel is hidden.
        menu.IdelPanel = B.Go("IdelPanel", ui);
        menu.SongbookBtn = B.Button(menu.IdelPanel, "SongbookBtn", "Choose a song");

        menu.PausePanel = B.Go("PausePanel", ui, false);
        menu.ResumeBtn = B.Button(menu.PausePanel, "ResumeBtn", "Resume");
        menu.RestartBtn = B.Button(menu.PausePanel, "RestartBtn", "Restart");
        menu.ClosePausePanelBtn = B.Button(menu.PausePanel, "CloseBtn", "Stop");

        menu.CollapseSprite = B.Sp("collapse");
        menu.PopupSprite = B.Sp("popup");
        menu.CollapseBtn = B.Button(ui, "CollapseBtn");
        // The collapse button's name-based sprite is replaced by the collapse sprite.
        menu.CollapseBtn.image.sprite = menu.CollapseSprite;
        menu.PopupBtnsList = B.Go("PopupBtnsList", ui);
        menu.SpeedBtn = B.Button(menu.PopupBtnsList, "SpeedBtn");
        menu.mSpeedText = B.Text(menu.SpeedBtn.gameObject, "Text", "");
        Button speedPanel = B.Panel(ui, "SpeedPanel");
        menu.SpeedPanel = speedPanel.gameObject;
        // The speed slider starts at InitialSpeed minus 0.5, and its changes reach OnSpeedChanged.
        menu.mSpeedSlider = B.Slider(speedPanel.gameObject, "Slider", ScoreModeMenuController.InitialSpeed - 0.5f);
        menu.mSpeedSlider.onValueChanged.On(menu, "OnSpeedChanged");

        // The complete panel starts hidden. Its restart and songbook buttons are shared between
        // the menu and the panel controller.
        GameObject complete = B.Go("CompletePanel", ui, false);
        var panel = complete.AddComponent<CompletePanelController>();
        panel.StarOn = B.Sp("star_on");
        panel.StarHalfOn = B.Sp("star_half");
        panel.StarOff = B.Sp("star_off");
        panel.Star1 = B.Image(complete, "Star1");
        panel.Star2 = B.Image(complete, "Star2");
        panel.Star3 = B.Image(complete, "Star3");
        panel.mScoreText = B.Text(complete, "Score", "");
        panel.mSongNameText = B.Text(complete, "SongName", "");
        menu.CompletePanelRestartBtn = B.Button(complete, "RestartBtn", "Restart");
        menu.CompletePanelLoopBtn = B.Button(complete, "SongBookBtn", "Songs");
        menu.CloseCompletePanelBtn = B.Button(complete, "CloseBtn");
        panel.RestartBtn = menu.CompletePanelRestartBtn.gameObject;
        panel.SongBookBtn = menu.CompletePanelLoopBtn.gameObject;
        menu.CompletePanel = complete;
    }
}
