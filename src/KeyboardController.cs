/*
 * Drives one 61-key on-screen keyboard. Each key object is mapped to a MIDI note, counting up from
 * the current octave start. Note, volume, controller and pitch-bend messages go to a sound player
 * picked by keyboard_type. While the linked recorder is recording, note and volume events are also
 * logged to it. Awake decides visibility from the scene before Start assigns note IDs, so in
 * hidden scenes the key array stays null and every animation path is skipped.
 */
using UnityEngine;
using AudioSynthesis.Midi;
using UnityEngine.UI;
using NAudio;
using NAudio.Midi;

public class KeyboardController : MonoBehaviour {
    public const int TOP_KEYBOARD_CHANNEL=0;
    public const int BOTTOM_KEYBOARD_CHANNEL=1;
    public int keyboard_type=0;
    Key[] keys;
    public RecordDrumTuneAsMIDI recordController;

    /// <summary>
    /// MIDI note of the leftmost key; the octave buttons keep it a multiple of 12 between 12 and
    /// 60.
    /// </summary>
    int OctaveStart = 36;

    SoundPlugin.SoundPlayer mPianoPlayer;
    private void Awake()
    {
        // Must be set in Awake because Start reads the flag to decide whether to collect the keys.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ARMode" || 
            UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "ScoreScene")
        {
            IsKeyboardVisible = false;
        }
        else
        {
            IsKeyboardVisible = true;
        }
    }
    
	// Use this for initialization
	void Start () {
        SetKeyID(OctaveStart);
        if (keyboard_type == TOP_KEYBOARD_CHANNEL)
        {
            mPianoPlayer = SoundFactory.GetTopKeyboardPlayer();
        }
        else
        {
            mPianoPlayer = SoundFactory.GetBottomKeyboardPlayer();
        }
	}
    public void KeyDownAnimation(int note)
    {
        if (IsKeyboardVisible)
        {
            // Example: with OctaveStart 36, note 48 maps to key 12, and notes outside 36..96 are
            // ignored.
            int keyIndex = note - OctaveStart;
            if (keyIndex>= 0 && keyIndex< 61)
            {
                keys[note-OctaveStart].playKeyDownAnimation();
            }
        }
    }
    public void KeyUpAnimation(int note)
    {
        if (IsKeyboardVisible)
        {
            int keyIndex = note - OctaveStart;
            if (keyIndex >= 0 && keyIndex < 61)
            {
                keys[note - OctaveStart].playKeyUpAnimation();
            }
        }
    }
    public void PlaySound(int note,int velocity=127 )
    {
        // The recorder channel is keyboard_type + 1, so top (0) records on 1 and bottom (1) on 2,
        // matching the recorder's channel constants; only the note number is passed, and the
        // recorder applies its own velocity.
        if (recordController != null && recordController.isStartRecording())
        {
            recordController.addEvent(keyboard_type+1, MidiCommandCode.NoteOn, note);
        }
        // Clamped to the MIDI maximum of 127; smaller values pass through unchanged.
        if (velocity > 127) {
            velocity = 127;
        }
        mPianoPlayer.NoteOn(note, velocity);
    }
    
    public void StopSound(int note)
    {
        if (recordController!=null && recordController.isStartRecording())
        {
            recordController.addEvent(keyboard_type + 1, MidiCommandCode.NoteOff, note);
        }
        mPianoPlayer.NoteOff(note);
    }

    public void OnVolumeChange(byte value)
    {
        // Before Start has fetched the player, volume changes are neither recorded nor sent.
        if (mPianoPlayer != null)
        {
            if (recordController != null && recordController.isStartRecording())
            {
                recordController.OnVolumeChange(keyboard_type + 1, value);
            }
            mPianoPlayer.ControlChange((int)MidiController.MainVolume, value);
        }
    }
    
    public void AllNotesOff()
    {
        mPianoPlayer.AllNotesOff();
    }

    public void ControlChange(byte data1, byte data2)
    {
        mPianoPlayer.ControlChange(data1, data2);
    }

    public void PitchBend(byte data1, byte data2)
    {
        // data1 holds the low 7 bits and data2 the high 7; for example, data1 0 and data2 64 give
        // 8192, the centre value.
        int pitch = ((data2 << 7) | data1);
        mPianoPlayer.PitchBend(pitch);
    }

    void SetKeyID(int otaveStart)
    {
        if (IsKeyboardVisible)
        {
            keys = new Key[61];
            Key[] childKeys = GetComponentsInChildren<Key>();
            // Exactly 61 Key children are required; their GetComponentsInChildren order sets the
            // pitch order.
            if (childKeys.Length != 61)
            {
                throw new System.Exception();
            }
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = childKeys[i];
                // Example: with start 48, key 0 plays note 48 and key 60 plays note 108.
                keys[i].NoteID = i + otaveStart;
                keys[i].KeyboardController = this;
            }
        }
    }
    public void AllKeysUp() {
        UnityEngine.Debug.Log("All key up now!");
        if (IsKeyboardVisible)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i].playKeyUpAnimation();
            }
        }
    }
    public void PlusOctave() {
        if(OctaveStart<60){
			OctaveStart += 12;
			SetKeyID(OctaveStart);
            UpdateKeyTag(OctaveStart);
		}
	}

	public void MinusOctave() {
		if(OctaveStart>12){
			OctaveStart -= 12;
			SetKeyID(OctaveStart);
            UpdateKeyTag(OctaveStart);
		}
	}

    void UpdateKeyTag(int octaveStart) {
        int sumKey = KeyTags.Length;

        // OctaveStart is a multiple of 12, so 36 gives index 2; label i uses sprite
        // firstSpriteIndex + i, so TagSprites needs at least firstSpriteIndex + KeyTags.Length entries.
        int firstSpriteIndex = (octaveStart - octaveStart % 12) / 12 - 1;

        for (int i = 0; i < sumKey; i++) {
            KeyTags[i].sprite = TagSprites[firstSpriteIndex + i];
        } 
    }
    public bool IsSoundLoaded()
    {
        return mPianoPlayer != null;
    }
    public Sprite[] TagSprites;
    public SpriteRenderer [] KeyTags; 

    bool IsKeyboardVisible;
}
