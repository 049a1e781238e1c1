/*
 * Drives a drum kit: it links every child DrumController to itself and plays and stops notes
 * through a SoundPlayer from SoundFactory. While a RecordDrumTuneAsMIDI recording runs, it records
 * note and volume events. It also forwards hits to a scene-specific animation controller and to
 * the two drumstick animators. Awake picks the animation controller by scene name, and Start wires
 * pointer events and creates the player; a press then flows from DrumController.OnDown to
 * PlaySound and PlayDrumDownAnimation. The effect, volume and all-notes-off methods act on
 * whichever player mDrumPlayer holds, and SwitchDrumSound replaces that player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using NAudio.Midi;
using SoundPlugin;

public class DrumkitController : MonoBehaviour, DrumkitControllerCallback
{

    public const int DRUMKIT_CHANNEL = 9;
    /// <summary>
    /// MIDI note numbers used as drum IDs throughout: in DrumController.DrumNoteID, the stick pose
    /// tables, the sound player and the recording.
    /// </summary>
    public const int BASS_DRUM = 35;
    public const int SNARE_DRUM = 38;
    public const int CLAP = 39;
    public const int CLOSE_HH = 42;
    public const int PEDAL_HH = 44;
    public const int HIGH_TOM = 50;
    public const int OPEN_HH = 46;
    public const int MID_TOM = 47;
    public const int CRASH_SPLASH_CYMBAL = 49;
    public const int LOW_TOM = 43;
    public const int RIDE_CYMBAL = 51;
    public const int COWBELL = 56;
    public const int CABASA = 69;
    public const int SIDE_STICK = 37;

    public DrumStickController LeftDrumStickCon;
    public DrumStickController RightDrumStickCon;
    
    /// <summary>
    /// Maps a note ID to the first child DrumController found with it; later duplicates are left
    /// out.
    /// </summary>
    private Dictionary<int, DrumController> mDrumsDict;
    private IAnimationInterface animationController;
    public RecordDrumTuneAsMIDI recordController;

    private SoundPlayer mDrumPlayer;

    //drum kit skin
    public MeshRenderer[] SkinRenders;
    public Material RedSkinMaterial;
    public Material BlackSkinMaterial;
    public Material BlueSkinMaterial;
    public Material GreenSkinMaterial;

    private void Awake()
    {
        // Scenes not listed here, or a missing kit object, leave animationController null, and the
        // animation methods then skip it.
        switch (SceneManager.GetActiveScene().name)
        {
            case "BeatPad":
                animationController = GetComponent<BeatpadAnimationController>();
                break;

            case "ARMode":
                GameObject drumKit = GameObject.Find("ARDrumKit");
                if (drumKit != null)
                {
                    animationController = drumKit.GetComponent<AnimationController>();
                }
                break;
            case "StageScene":
            case "Garage3D":
                GameObject drumkit1 = GameObject.Find("DrumKit");
                if (drumkit1 != null)
                {
                    animationController = drumkit1.GetComponent<AnimationController>();
                }
                break;
            case "ScoreScene":
                animationController = gameObject.GetComponent<BeatpadAnimationController>();
                break;
        }
    }



    // Use this for initialization
    void Start()
    {
        // Keeps the screen from dimming while the kit is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        mDrumsDict = new Dictionary<int, DrumController>();
        DrumController[] drums = this.transform.GetComponentsInChildren<DrumController>();
        foreach (DrumController dc in drums)
        {
            dc.drumkitController = this;
            // Duplicates still get event triggers below, so each drum object responds to touches
            // even if only one of them is in the dictionary.
            if (!mDrumsDict.ContainsKey(dc.DrumNoteID))
            {
                mDrumsDict.Add(dc.DrumNoteID, dc);
            }
            // Pointer down and up map to OnDown and OnUp, which call back into PlaySound,
            // StopSound and the animation methods.
            EventTrigger trigger = dc.gameObject.AddComponent<EventTrigger>();
            EventTrigger.Entry entryPress = new EventTrigger.Entry();
            entryPress.callback.AddListener(dc.OnDown);
            entryPress.eventID = EventTriggerType.PointerDown;
            trigger.triggers.Add(entryPress);

            EventTrigger.Entry entryRelease = new EventTrigger.Entry();
            entryRelease.callback.AddListener(dc.OnUp);
            entryRelease.eventID = EventTriggerType.PointerUp;
            trigger.triggers.Add(entryRelease);
        }
        Debug.Log("found drum nuber: " + drums.Length);
        // mDrumPlayer is first set here, so PlaySound, StopSound, AllNotesOff and the effect
        // methods expect Start to have run.
        mDrumPlayer = SoundFactory.GetDrumPlayer();
    }

    public void PlayDrumDownAnimation(int DrumNoteID, bool showStickAnima = true)
    {
        if(animationController != null)
        {
            animationController.PlayDrumDownAnimation(DrumNoteID);
        }

        // Both sticks must be assigned for any stick animation. Snare prefers the left stick, and
        // the seven toms, hi-hats and cymbals listed prefer the right. Each falls back to the
        // other hand while its preferred stick isPlaing, so two fast snare hits go left and then
        // right. Side stick always uses the left stick with its own animation, and other notes
        // such as bass drum get no stick.
        if (showStickAnima && LeftDrumStickCon != null && RightDrumStickCon != null)
        {
            if (DrumNoteID == DrumkitController.SNARE_DRUM)
            {
                if (!LeftDrumStickCon.isPlaing)
                {
                    LeftDrumStickCon.Play(DrumNoteID, "DrumStick");
                }
                else
                {
                    RightDrumStickCon.Play(DrumNoteID, "DrumStick");
                }
            }
            else if (DrumNoteID == DrumkitController.RIDE_CYMBAL
                 || DrumNoteID == DrumkitController.MID_TOM
                 || DrumNoteID == DrumkitController.LOW_TOM
                 || DrumNoteID == DrumkitController.CLOSE_HH
                 || DrumNoteID == DrumkitController.OPEN_HH
                 || DrumNoteID == DrumkitController.CRASH_SPLASH_CYMBAL
                 || DrumNoteID == DrumkitController.HIGH_TOM)
            {
                if (!RightDrumStickCon.isPlaing)
                {
                    RightDrumStickCon.Play(DrumNoteID, "DrumStick");
                }
                else
                {
                    LeftDrumStickCon.Play(DrumNoteID, "DrumStick");
                }
            }
            else if (DrumNoteID == DrumkitController.SIDE_STICK)
            {
                LeftDrumStickCon.Play(DrumNoteID, "SIDE_STICK");
            }
        }
    }

    public void PlayDrumUpAnimation(int DrumNoteID)
    {
        if(animationController != null)
        {
            animationController.PlayDrumUpAnimation(DrumNoteID);
        }
    }

    public void PlaySound(int DrumNoteID, int velocity = 127)
    {
        // The recorded event holds only note-on and the note number; the velocity is not part of
        // it.
        if (recordController != null && recordController.isStartRecording())
        {
            recordController.addEvent(RecordDrumTuneAsMIDI.DRUM_CHANNEL, MidiCommandCode.NoteOn, DrumNoteID);
        }
        // Only values above 127 are clamped, so 200 becomes 127, while lower values pass through
        // unchanged.
        if (velocity > 127)
        {
            velocity = 127;
        }
        mDrumPlayer.NoteOn(DrumNoteID, velocity);
    }

    public void StopSound(int DrumNoteID)
    {
        if (recordController != null && recordController.isStartRecording())
        {
            recordController.addEvent(RecordDrumTuneAsMIDI.DRUM_CHANNEL, MidiCommandCode.NoteOff, DrumNoteID);
        }
        mDrumPlayer.NoteOff(DrumNoteID);
    }

    public void OnVolumeChange(byte value)
    {
        // Ignored until Start has created the player. While recording, the change is first logged
        // on the recorder's drum channel and then applied as a MainVolume controller change.
        if (mDrumPlayer != null)
        {
            if (recordController != null && recordController.isStartRecording())
            {
                recordController.OnVolumeChange(RecordDrumTuneAsMIDI.DRUM_CHANNEL, value);
            }
            mDrumPlayer.ControlChange((int)MidiController.MainVolume, value);
        }
    }

    public void AllNotesOff()
    {
        mDrumPlayer.AllNotesOff();
    }
    /// <summary>
    /// https://www.midi.org/specifications-old/item/gm-level-1-sound-set
    /// 将与鼓组无关的note转换成鼓组的note
    /// </summary>
    /// <param name="note"></param>
    /// <returns></returns>
    public static byte convertDrumNote(byte note)
    {
        // Maps notes outside the kit's set onto kit notes. 40 becomes SNARE_DRUM (38), 48, 45 and
        // 41 become the three toms, and 52, 55 or 57 all become CRASH_SPLASH_CYMBAL (49). Any
        // other value, such as 42, is returned unchanged.
        switch (note)
        {
            case 36:
                return BASS_DRUM;
            case 40:
                return SNARE_DRUM;
            case 53:
                return COWBELL;
            case 48://High Tom hit
                return HIGH_TOM;
            case 45://Mid Tom hit
                return MID_TOM;
            case 41://Low Tom hit
                return LOW_TOM;
            case 52://Chinese Cymbal
            case 55://Splash Cymbal
            case 57://Crash Cymbal 2
                return CRASH_SPLASH_CYMBAL;
            default:
                return note;
        }
    }

    public void SwitchDrumSound(int programId)
    {
        // Notes still sounding on the old player are silenced before it is replaced, because later
        // NoteOff calls reach only the new player.
        AllNotesOff();
        mDrumPlayer = SoundFactory.GetDrumPlayer(programId);
    }

    public void setFxEchoState(bool isOn)
    {
        // Effect calls reach only the current player; after SwitchDrumSound they go to the new
        // one.
        mDrumPlayer.setFxEchoState(isOn);
    }

    public void SetFxEchoParams(float fWetDryMix, float fFeedback, float fDelay)
    {
        mDrumPlayer.SetFxEchoParams(fWetDryMix, fFeedback, fDelay);
    }

    public void setFxDistortionState(bool isOn)
    {
        mDrumPlayer.setFxDistortionState(isOn);
    }

    public void SetFxDistortionParams(float fEdge, float fPostEQBandwidth, float fPreLowpassCutoff)
    {
        mDrumPlayer.SetFxDistortionParams(fEdge, fPostEQBandwidth, fPreLowpassCutoff);
    }

    public void setFxReverbState(bool isOn)
    {
        mDrumPlayer.setFxReverbState(isOn);
    }

    public void SetFxReverbParams(float fReverbMix, float fReverbTime, float fHighFreqRTRatio)
    {
        mDrumPlayer.SetFxReverbParams(fReverbMix, fReverbTime, fHighFreqRTRatio);
    }

    public void SetDrumKitSkin(int skinIndex)
    {
        // Every renderer gets the same material. Indexes 0 to 3 choose red, black, blue or green,
        // and any other value, such as -1 or 4, falls back to red.
        foreach (MeshRenderer m in SkinRenders)
        {
            switch (skinIndex)
            {
                case 0:
                    m.material = RedSkinMaterial;
                    break;
                case 1:
                    m.material = BlackSkinMaterial;
                    break;
                case 2:
                    m.material = BlueSkinMaterial;
                    break;
                case 3:
                    m.material = GreenSkinMaterial;
                    break;
                default:
                    m.material = RedSkinMaterial;
                    break;
            }
        }
    }

    public void SetDrumTouchCallback(DrumController.IDrumTouchCallback callback)
    {
        // Children are searched again instead of using mDrumsDict, so drums with a duplicate note
        // ID also get the callback.
        DrumController[] drums = this.transform.GetComponentsInChildren<DrumController>();
        foreach (DrumController dc in drums)
        {
            dc.SetDrumTouchCallback(callback);
        }
    }
}
