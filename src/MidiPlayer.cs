/*
 * Drives a MidiFileSequencer from Unity's frame loop and routes the MIDI events it renders to a
 * drum kit, two keyboards, a metronome and a volume panel. Update feeds elapsed milliseconds to
 * the sequencer, which is given this object as its MidiEventsRender. render sends each message
 * through PlayMidiMessage, and the populate, time and stop hooks fan out to registered
 * MidiPlayerCallBack listeners. A score-mode flag set by Play or Restart makes the drum routing
 * leave the playable drum notes unsounded. Start must run before LoadMidi or Update, because both
 * use the sequencer it creates without checking for null.
 */
using System.Collections.Generic;
using AudioSynthesis.Midi;
using UnityEngine;

using AudioSynthesis.Sequencer;

#pragma warning disable 618

/// <summary>
/// Example script of how to use the MidiFileSequencer object.
/// </summary>
public class MidiPlayer : MonoBehaviour, MidiEventsRender {
    private MidiFile midi;

    private MidiFileSequencer sequencer;

    /// <summary>
    /// The MidiSequencer used by this player.
    /// </summary>
    public MidiFileSequencer Sequencer {
        get { return this.sequencer; }
    }

    /// <summary>
    /// The Midi object loaded into the sequencer.
    /// </summary>
    public MidiFile MidiFile {
        get { return this.midi; }
    }

    public DrumkitController drumkitController;
    public KeyboardController topKeyboardController;
    public KeyboardController bottomKeyboardController;

    public MetronomeController metronomeController;

    public SettingsPanelController volumeController;

    /// <summary>
    /// Set on each Play or Restart and read by PlayMidiMessage. True means drum notes accepted by
    /// ScoresController.FiltPlayableDrumNotes are left for the player and are neither sounded nor
    /// animated.
    /// </summary>
    bool mScoreMode;

    /// <summary>
    /// Listeners in registration order, kept free of duplicates by AddMidiPlayerCallBack. Each
    /// notification enumerates this list, so adding or removing a listener from inside a
    /// notification makes the enumeration throw.
    /// </summary>
    private List<MidiPlayerCallBack> mMidiPlayerCallBackList =
        new List<MidiPlayerCallBack>();

    /// <summary>
    /// Receives playback start and stop, position updates and populated-note batches; each method
    /// is called once per registered listener by the matching hook below.
    /// </summary>
    public interface MidiPlayerCallBack {
        void OnMidiStart();

        void OnMidiStop(bool manualStop);

        void OnSecondsUpdate(int timeInMs);

        void OnPopulateSecondsUpdate(int timeInMs);

        void OnPopulateNotes(List<MidiMessage> midiMessageList);
    }

    /// <summary>
    /// Called by MonoBehaviour.
    /// </summary>
    public void Start() {
        // Passes itself as the event renderer, so rendered events come back through render.
        this.sequencer = new MidiFileSequencer(this, 1f);
    }

    /// <summary>
    /// Load a new MIDI file into the sequencer.
    /// </summary>
    /// <param name="midi">The MIDI file.</param>
    public void LoadMidi(MidiFile midi) {
        this.midi = midi;

        // Stopping and unloading before loading keeps the previous file from staying loaded or
        // playing after a swap.
        this.sequencer.Stop();
        this.sequencer.UnloadMidi();
        this.sequencer.LoadMidi(midi);
    }

    /// <summary>
    /// Start sequencer playback.
    /// </summary>
    /// <param name="scoreMode">Should playback run in score mode.</param>
    public void Play(bool scoreMode = false) {
        mScoreMode = scoreMode;

        // Listeners are notified before the sequencer starts, and are notified even when the
        // sequencer is null.
        OnPlaybackStart();

        // Score mode passes the 3000 ms ScoresController.TimeLength window, negated and positive,
        // where normal playback passes zeros.
        if (scoreMode) {
            if (this.sequencer != null) {
                // 使用下一帧贴图时候因为贴图中处理动画需要时间，贴图下一帧处理get time为0，会导致动画延时
                this.sequencer.Play(-ScoresController.TimeLength, ScoresController.TimeLength);
            }
        }
        else {
            if (this.sequencer != null) {
                this.sequencer.Play(0, 0);
            }
        }
    }

    /// <summary>
    /// Same flow as Play, but calls the sequencer's Restart with the same score-mode or zero
    /// arguments.
    /// </summary>
    public void Restart(bool scoreMode = false) {
        mScoreMode = scoreMode;
        OnPlaybackStart();


        if (scoreMode) {
            if (this.sequencer != null) {
                // 使用下一帧贴图时候因为贴图中处理动画需要时间，贴图下一帧处理get time为0，会导致动画延时
                this.sequencer.Restart(-ScoresController.TimeLength,
                    ScoresController.TimeLength);
            }
        }
        else {
            if (this.sequencer != null) {
                this.sequencer.Restart(0, 0);
            }
        }
    }

    /// <summary>
    /// Reports false before Start has created the sequencer.
    /// </summary>
    public bool IsPlaying() {
        if (sequencer == null) {
            return false;
        }

        return this.sequencer.IsPlaying;
    }

    /// <summary>
    /// Stop all MIDI playback and silence all voices.
    /// </summary>
    public void Stop() {
        if (this.sequencer != null) {
            this.sequencer.Stop();
        }

        OnSequencerPlaybackStop(true);
    }

    /// <summary>
    /// Pause playback.
    /// </summary>
    public void Pause() {
        // Silences every active controller but sends no stop notification, so listeners such as
        // ScoresController still treat playback as running.
        if (this.sequencer != null) {
            this.sequencer.Pause();
        }

        AllNoteOff();
    }

    public void Resume() {
        if (this.sequencer != null) {
            this.sequencer.Resume();
        }
    }

    public float Speed() {
        return sequencer.Speed;
    }

    //speed 乘的速度
    public void SetSpeed(float speed) {
        if (this.sequencer != null) {
            this.sequencer.SetSpeed(speed);
        }
    }

    /// <summary>
    /// Runs each frame while the sequencer is playing and hands it the frame's elapsed time in
    /// whole milliseconds, truncated; a 0.0167 s frame becomes 16 ms.
    /// </summary>
    private void Update() {
        if (this.sequencer.IsPlaying) {
            this.sequencer.FillMidiEventQueue((int)(Time.deltaTime * 1000f));
        }
    }

    /// <summary>
    /// The sequencer's end time, which ScoresController uses as the denominator of its progress
    /// bar.
    /// </summary>
    public int GetTotoalTime() {
        return sequencer.EndTime;
    }


    /// <summary>
    /// Method that receives rendered midi events.
    /// </summary>
    /// <param name="midiMessageList">The populated list of events.</param>
    public void render(List<MidiMessage> midiMessageList) {
        // Messages are dispatched in list order, so a note-off later in the same batch is handled
        // after its note-on.
        foreach (MidiMessage midiMessage in midiMessageList) {
            PlayMidiMessage(midiMessage);
        }
    }

    /// <summary>
    /// Sends a single midi event to the drum kit, the keyboards or the metronome.
    /// </summary>
    /// <param name="midiMessage">The midi event.</param>
    public void PlayMidiMessage(MidiMessage midiMessage) {
        // Routing order matters. The tempo meta event (status 255, type 81) is tested before any
        // channel, the drum channel before the keyboards, and every remaining message falls to the
        // bottom keyboard. data2 is handed to the metronome as the new tempo value.
        if (midiMessage.command == 255 && midiMessage.data1 == 81) {
            //trigger bpm change
            if (metronomeController != null) {
                metronomeController.UpdateBpm(midiMessage.data2);
            }
        } else if (midiMessage.channel == DrumkitController.DRUMKIT_CHANNEL) {
            // Rewrites data1 on the message object itself, so every later check here, and any
            // other holder of this object, sees the converted drum note.
            midiMessage.data1 = DrumkitController.convertDrumNote(midiMessage.data1);
            //drum key trigger
            if (midiMessage.isNoteOn()) {
                // In score mode, notes that ScoresController turns into targets are skipped here,
                // leaving them for the player to hit; other drum notes still play.
                if (mScoreMode) {
                    // 判断是否剔除点击音符
                    if (ScoresController.FiltPlayableDrumNotes(midiMessage.data1)) {
                        return;
                    }
                }

                drumkitController.PlaySound(midiMessage.data1,
                    midiMessage.data2);

                drumkitController.PlayDrumDownAnimation(midiMessage.data1, true);
            }
            else {
                if (midiMessage.isNoteOff()) {
                    if (mScoreMode) {
                        // 判断是否剔除点击音符
                        if (ScoresController.FiltPlayableDrumNotes(midiMessage.data1)) {
                            return;
                        }
                    }

                    drumkitController.StopSound(midiMessage.data1);

                    drumkitController.PlayDrumUpAnimation(midiMessage.data1);
                }
                else {
                    if (midiMessage.isCC()) {
                        // Controller 4 only logs pedal state: values above 64 count as down, and
                        // 64 or below as up.
                        if (midiMessage.data1 == 4) {
                            if (midiMessage.data2 > 64) {
                                Debug.Log("Hi-Hat Pedal Down");
                            }
                            else {
                                Debug.Log("Hi-Hat Pedal Up");
                            }
                        }
                        else {
                            // Controller 7 is channel volume; it updates both the settings panel
                            // and the drum kit.
                            if (midiMessage.data1 == 7) {
                                this.volumeController.UpdateVolumeValue(DrumkitController.DRUMKIT_CHANNEL,
                                    midiMessage.data2);
                                drumkitController.OnVolumeChange(midiMessage.data2);
                            }
                            else {
                                Debug.Log("Drum CC: " + midiMessage.command);
                            }
                        }
                    }
                }
            }
        } else if (midiMessage.channel == KeyboardController.TOP_KEYBOARD_CHANNEL
                   ||
                   !bottomKeyboardController.IsSoundLoaded()) {
            // Any channel lands here when the bottom keyboard has no sound loaded. In that case
            // the top keyboard plays every message that is not a tempo or drum-channel message.
            if (midiMessage.isNoteOn()) {
                this.topKeyboardController.KeyDownAnimation(
                    midiMessage.data1);
                this.topKeyboardController.PlaySound(
                    midiMessage.data1,
                    midiMessage.data2);
            }
            else {
                if (midiMessage.isNoteOff()) {
                    this.topKeyboardController.KeyUpAnimation(
                        midiMessage.data1);
                    this.topKeyboardController.StopSound(midiMessage.data1);
                }
                else {
                    if (midiMessage.isCC()) {
                        // Volume changes reaching this branch are recorded under the top keyboard
                        // channel, whatever channel they came on.
                        if (midiMessage.data1 == 7) {
                            this.volumeController
                                .UpdateVolumeValue(KeyboardController.TOP_KEYBOARD_CHANNEL, midiMessage.data2);
                            this.topKeyboardController.OnVolumeChange(
                                midiMessage.data2);
                        }
                    }
                    else {
                        // Command 224 is pitch bend; data1 and data2 carry its two value bytes.
                        if (midiMessage.command == 224) {
                            this.topKeyboardController.PitchBend(
                                midiMessage.data1,
                                midiMessage.data2);
                        }
                    }
                }
            }
        }
        else {
            // Catch-all branch. Note on and off from any remaining channel play on the bottom
            // keyboard, while volume and pitch bend apply only when they arrive on the bottom
            // keyboard channel.
            if (midiMessage.isNoteOn()) {
                this.bottomKeyboardController.KeyDownAnimation(
                    midiMessage.data1);
                this.bottomKeyboardController.PlaySound(midiMessage.data1,
                    midiMessage.data2);
            }
            else {
                if (midiMessage.isNoteOff()) {
                    this.bottomKeyboardController.KeyUpAnimation(
                        midiMessage.data1);
                    this.bottomKeyboardController.StopSound(
                        midiMessage.data1);
                }
                else {
                    if (midiMessage.isCC()) {
                        if (midiMessage.data1 == 7
                            && midiMessage.channel == KeyboardController.BOTTOM_KEYBOARD_CHANNEL) {
                            this.volumeController
                                .UpdateVolumeValue(KeyboardController.BOTTOM_KEYBOARD_CHANNEL, midiMessage.data2);
                            this.bottomKeyboardController.OnVolumeChange(
                                midiMessage.data2);
                        }
                    }
                    else {
                        if (midiMessage.command == 224
                            && midiMessage.channel == KeyboardController.BOTTOM_KEYBOARD_CHANNEL) {
                            this.bottomKeyboardController.PitchBend(
                                midiMessage.data1,
                                midiMessage.data2);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Forwards a batch of populated messages to every listener; ScoresController turns playable
    /// drum note-ons into on-screen targets.
    /// </summary>
    public void populateNote(List<MidiMessage> midiMessageList) {
        foreach (var midiPlayerCallBack in mMidiPlayerCallBackList) {
            midiPlayerCallBack.OnPopulateNotes(midiMessageList);
        }
    }

    public void OnPlaybackStart() {
        Debug.Log("Play Back Start");
        foreach (var midiPlayerCallBack in mMidiPlayerCallBackList) {
            midiPlayerCallBack.OnMidiStart();
        }
    }

    /// <summary>
    /// Both time hooks pass the millisecond value straight through to every listener.
    /// </summary>
    public void OnSecondsUpdate(int currentTimeMills) {
        foreach (var midiPlayerCallBack in mMidiPlayerCallBackList) {
            midiPlayerCallBack.OnSecondsUpdate(currentTimeMills);
        }
    }

    public void OnPopulateSecondsUpdate(int currentTimeMills) {
        foreach (var midiPlayerCallBack in mMidiPlayerCallBackList) {
            midiPlayerCallBack.OnPopulateSecondsUpdate(currentTimeMills);
        }
    }

    /// <summary>
    /// manualStop is true when the stop comes from Stop, which OnDisable also calls. Listeners are
    /// told first. Then every controller that is assigned and active in the hierarchy has its notes
    /// cut, and the keyboards have their keys raised; inactive controllers are left alone.
    /// </summary>
    public void OnSequencerPlaybackStop(bool manualStop) {
        Debug.Log("Play Back Stop");
        foreach (var midiPlayerCallBack in mMidiPlayerCallBackList) {
            midiPlayerCallBack.OnMidiStop(manualStop);
        }

        if (drumkitController != null && drumkitController.gameObject.activeInHierarchy) {
            this.drumkitController.AllNotesOff();
        }

        if (this.topKeyboardController != null
            && this.topKeyboardController.gameObject.activeInHierarchy) {
            this.topKeyboardController.AllNotesOff();
            this.topKeyboardController.AllKeysUp();
        }

        if (this.bottomKeyboardController != null
            && this.bottomKeyboardController.gameObject.activeInHierarchy) {
            this.bottomKeyboardController.AllNotesOff();
            this.bottomKeyboardController.AllKeysUp();
        }
    }

    /// <summary>
    /// Same silencing as the stop hook but without notifying listeners; Pause relies on this.
    /// </summary>
    public void AllNoteOff() {
        if (drumkitController != null && drumkitController.gameObject.activeInHierarchy) {
            this.drumkitController.AllNotesOff();
        }

        if (this.topKeyboardController != null
            && this.topKeyboardController.gameObject.activeInHierarchy) {
            this.topKeyboardController.AllNotesOff();
            this.topKeyboardController.AllKeysUp();
        }

        if (this.bottomKeyboardController != null
            && this.bottomKeyboardController.gameObject.activeInHierarchy) {
            this.bottomKeyboardController.AllNotesOff();
            this.bottomKeyboardController.AllKeysUp();
        }
    }

    /// <summary>
    /// Disabling the component stops playback and notifies listeners as a manual stop.
    /// </summary>
    void OnDisable() {
        Stop();
        Debug.Log("Midiplayer Disable");
    }

    /// <summary>
    /// Registering the same listener twice has no effect, and removing one that was never
    /// registered is a no-op.
    /// </summary>
    public void AddMidiPlayerCallBack(MidiPlayerCallBack callBack) {
        if (!mMidiPlayerCallBackList.Contains(callBack)) {
            mMidiPlayerCallBackList.Add(callBack);
        }
    }

    public void RemoveMidiPlayerCallBack(MidiPlayerCallBack callBack) {
        if (mMidiPlayerCallBackList.Contains(callBack)) {
            mMidiPlayerCallBackList.Remove(callBack);
        }
    }

    // No Tempo Default 120
    public List<MidiMessage> GetTempos() {
        // Returns the list from the sequencer's BPM_VALUES. When it is empty, one default entry at
        // time 0 is appended first, so callers get at least one tempo message.
        List<MidiMessage> ret = this.sequencer.BPM_VALUES;

        if (ret.Count == 0) {
            ret.Add(new MidiMessage(0, 0, 255, 81, 120));
        }

        return ret;
    }

    public int GetCurrentTime() {
        return sequencer.CurrentTime;
    }

    public int GetPopulateTime() {
        return sequencer.PopulateTime;
    }

    public int GetTotalDrumNoteNum() {
        return sequencer.TotalDrumNotes;
    }
}
