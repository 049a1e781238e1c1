/*
 * Records drum and keyboard playing in real time and writes it as a type-1 MIDI file at 96 ticks
 * per quarter note. startRecord stamps the start time, reads the tempo and seeds four event lists:
 * a control track with tempo and a 4/4 time signature, plus drum, top and bottom keyboard tracks
 * with program and volume presets. While recording, callers add notes and tempo, program and
 * controller changes. Each event is stamped by turning elapsed milliseconds into ticks through the
 * tempo list. saveRecordFile exports the tracks into the Record folder, refuses to overwrite, and
 * then empties the lists.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using AudioSynthesis.Midi;

using NAudio.Midi;

public class RecordDrumTuneAsMIDI : MonoBehaviour,IRecordOut
{
    /// <summary>
    /// Channels are the 1-based numbers callers pass (the keyboard adds 1 to its type) and are
    /// written into the events unchanged; 10 is the General MIDI percussion channel.
    /// </summary>
    public const int DRUM_CHANNEL=10;
    public const int TOP_KEYBOARD_CHANNEL=1;
    public const int BOTTOM_KEYBOARD_CHANNEL=2;

    private const int DEFAULT_PPQN = 96;
    /// <summary>
    /// These velocities are used for keyboard notes as well as drums.
    /// </summary>
    private const int DRUM_VELOCITY_NOTE_ON = 120;
    private const int DRUM_VELOCITY_NOTE_OFF = 0;
    private const string REC_EXT_MID = ".mid";

    public const string RECORD_FOLDER = "/Record";

    /// <summary>
    /// Holds tempo and time-signature events, plus program and controller events on channels other
    /// than 1, 2 and 10.
    /// </summary>
    IList<MidiEvent> _controlTrack;
    IList<MidiEvent> _drumEventList;
    IList<MidiEvent> _topPianoEventList;
    IList<MidiEvent> _bottomPianoEventList;

    long mStartTime;
    bool isRecording;
    double _MPPQ;
    int mBpm;
    /// <summary>
    /// Tempo events in time order, used to turn elapsed milliseconds into ticks; it has to begin
    /// with the tick-0 tempo that startRecord adds.
    /// </summary>
    List<TempoEvent> _temposList;

    void Start()
    {
        _controlTrack = new List<MidiEvent>();
        _drumEventList = new List<MidiEvent>();
        _topPianoEventList = new List<MidiEvent>();
        _bottomPianoEventList = new List<MidiEvent>();
        _temposList = new List<TempoEvent>();
    }

    /// <summary>
    /// Does not check isRecording itself; the keyboard checks it before calling.
    /// </summary>
    public void addEvent(int channel, MidiCommandCode commandCode, int noteNumber)
    {
        long currentTick = GetCurrentAbsoluteTime();
        Debug.Log("Record tick="+currentTick);
        Debug.Log("Record noteNumber=" + noteNumber);
        // Channels other than 1, 2 and 10 are dropped without error.
        switch (channel) {
            case TOP_KEYBOARD_CHANNEL:
            {
                if(commandCode== MidiCommandCode.NoteOn)
                {
                    _topPianoEventList.Add(new NoteEvent(currentTick, channel, MidiCommandCode.NoteOn, noteNumber, DRUM_VELOCITY_NOTE_ON));
                }
                else
                {
                    // Note-offs are written as NoteOff commands with velocity 0.
                    _topPianoEventList.Add(new NoteEvent(currentTick, channel, MidiCommandCode.NoteOff, noteNumber, DRUM_VELOCITY_NOTE_OFF));
                }
                break;
            }
            case BOTTOM_KEYBOARD_CHANNEL:
            {
                if (commandCode == MidiCommandCode.NoteOn)
                {
                    _bottomPianoEventList.Add(new NoteEvent(currentTick, channel, MidiCommandCode.NoteOn, noteNumber, DRUM_VELOCITY_NOTE_ON));
                }
                else
                {
                    _bottomPianoEventList.Add(new NoteEvent(currentTick, channel, MidiCommandCode.NoteOff, noteNumber, DRUM_VELOCITY_NOTE_OFF));
                }
                break;
            }
            case DRUM_CHANNEL://DRUM
            {
                if (commandCode == MidiCommandCode.NoteOn)
                {
                    _drumEventList.Add(new NoteEvent(currentTick, channel, MidiCommandCode.NoteOn, noteNumber, DRUM_VELOCITY_NOTE_ON));
                }
                else
                {
                    _drumEventList.Add(new NoteEvent(currentTick, channel, MidiCommandCode.NoteOff, noteNumber, DRUM_VELOCITY_NOTE_OFF));
                }
                break;
            }
            default: break;
        }
    }
    
    public bool saveRecordFile(string fileName)
    {
        Debug.Log("Record stop");
        // Example: "song" becomes persistentDataPath/Record/song.mid. If that file exists, the
        // method returns false and keeps the recorded events.
        fileName = fileName + REC_EXT_MID;
        if (File.Exists(Application.persistentDataPath + RECORD_FOLDER + "/" + fileName))
        {
            return false;
        }
        writeFile(fileName, Application.persistentDataPath + RECORD_FOLDER);
        // The lists are cleared only after the export returns, so a throwing export leaves them
        // intact.
        _controlTrack.Clear();
        _drumEventList.Clear();
        _topPianoEventList.Clear();
        _bottomPianoEventList.Clear();
        _temposList.Clear();
        Debug.Log("Record 结束 "+ Application.persistentDataPath);
        return true;
    }

    public void writeFile(string fileName, string dir)
    {
        if(!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
        Debug.Log("Record 文件夹路径："+dir + "/" + fileName);
        // One track for each non-empty list, always in the order control, drums, top, bottom;
        // after startRecord each list holds setup events, so all four are written.
        MidiEventCollection mec = new MidiEventCollection(1, DEFAULT_PPQN);
        if(_controlTrack.Count!=0)
            mec.AddTrack(_controlTrack);
        if(_drumEventList.Count!=0)
            mec.AddTrack(_drumEventList);
        if(_topPianoEventList.Count!=0)
            mec.AddTrack(_topPianoEventList);
        if(_bottomPianoEventList.Count!=0)
            mec.AddTrack(_bottomPianoEventList);
        mec.PrepareForExport();
        NAudio.Midi.MidiFile.Export(dir + "/" + fileName, mec);
        Debug.Log("Record Export结束");
    }
    public void startRecord()
    {
        Debug.Log("Record start");
        isRecording = true;
        mBpm = PlayerPrefabs_Utils.GetBPMValue();
        // The tempo value is kept as a double and truncated to int for the TempoEvent.
        _MPPQ = MidiUtils.bpmToMpqn(mBpm);
        mStartTime = MidiUtils.CurrentTimeMillis();

        // Fresh lists discard any events from an earlier take that was not saved.
        _controlTrack = new List<MidiEvent>();
        _drumEventList = new List<MidiEvent>();
        _topPianoEventList = new List<MidiEvent>();
        _bottomPianoEventList = new List<MidiEvent>();
        _temposList = new List<TempoEvent>();

        TempoEvent initTempo = new TempoEvent((int)_MPPQ, 0);
        _controlTrack.Add(initTempo);

        // Numerator 4 and a power-of-two denominator exponent of 2 give 4/4 time.
        TimeSignatureEvent initTimeSignature = new TimeSignatureEvent(0, 4, 2, 0, 0);
        _controlTrack.Add(initTimeSignature);

        // Programs come from saved preferences, defaulting to 39 for the top keyboard and 8 for
        // the bottom. They sit at tick 0 so playback starts with the chosen sounds.
        var topPiano = PlayerPrefs.GetInt("TopKeyboardProgram", 39);
        PatchChangeEvent initTopProgram = new PatchChangeEvent(0L, TOP_KEYBOARD_CHANNEL, topPiano);
        _topPianoEventList.Add(initTopProgram);

        var bottomPiano = PlayerPrefs.GetInt("BottomKeyboardProgram", 8);
        PatchChangeEvent initBottomProgram = new PatchChangeEvent(0L, BOTTOM_KEYBOARD_CHANNEL, bottomPiano);
        _bottomPianoEventList.Add(initBottomProgram);

        // Starting volumes default to 127 for drums, 120 for the top keyboard and 115 for the
        // bottom.
        int volume_drum = PlayerPrefs.GetInt("volume_drum", 127);
        ControlChangeEvent initDrumVolume = new ControlChangeEvent(0L, DRUM_CHANNEL, MidiController.MainVolume, volume_drum);
        _drumEventList.Add(initDrumVolume);
        int volume_top_key = PlayerPrefs.GetInt("volume_top_key", 120);
        ControlChangeEvent initTopVolume = new ControlChangeEvent(0L, TOP_KEYBOARD_CHANNEL, MidiController.MainVolume, volume_top_key);
        _topPianoEventList.Add(initTopVolume);
        int volume_bottom_key = PlayerPrefs.GetInt("volume_bottom_key", 115);
        ControlChangeEvent initBottomVolume = new ControlChangeEvent(0L, BOTTOM_KEYBOARD_CHANNEL, MidiController.MainVolume, volume_bottom_key);
        _bottomPianoEventList.Add(initBottomVolume);
        // The initial tempo also seeds the conversion list, so ticks start at the recorded tempo.
        _temposList.Add(initTempo);
    }
    public bool isStartRecording()
    {
        return isRecording;
    }

    public void OnTempoChange(int bpm)
    {
        // The tick is computed before the new tempo joins the list, so the change is stamped in
        // the old tempo and later times use the new one.
        long currentTick = GetCurrentAbsoluteTime();
        mBpm = bpm;
        _MPPQ = MidiUtils.bpmToMpqn(bpm);
        TempoEvent e = new TempoEvent((int)_MPPQ, currentTick);
        _controlTrack.Add(e);
        _temposList.Add(e);
    }
    public void OnProgramChange(int channel, int program)
    {
        PatchChangeEvent e = new PatchChangeEvent(GetCurrentAbsoluteTime(), channel, program);

        if (channel == TOP_KEYBOARD_CHANNEL)
        {
            _topPianoEventList.Add(e);
        }
        else if (channel == BOTTOM_KEYBOARD_CHANNEL)
        {
            _bottomPianoEventList.Add(e);
        }
        else if (channel == DRUM_CHANNEL)
        {
            _drumEventList.Add(e);
        }
        else { 
            _controlTrack.Add(e);
        }
    }

    public void OnVolumeChange(int channel, int value) {
        ControlChangeEvent e = new ControlChangeEvent(GetCurrentAbsoluteTime(), channel, MidiController.MainVolume, value);
        if (channel == TOP_KEYBOARD_CHANNEL)
        {
            _topPianoEventList.Add(e);
        }
        else if (channel == BOTTOM_KEYBOARD_CHANNEL)
        {
            _bottomPianoEventList.Add(e);
        }
        else if (channel == DRUM_CHANNEL)
        {
            _drumEventList.Add(e);
        }
        else
        {
            _controlTrack.Add(e);
        }
    }

    public void OnControlChange(int channel, MidiController cc, int value)
    {
        ControlChangeEvent e = new ControlChangeEvent(GetCurrentAbsoluteTime(), channel, cc, value);

        if(channel== TOP_KEYBOARD_CHANNEL)
        {
            _topPianoEventList.Add(e);
        }
        else if(channel == BOTTOM_KEYBOARD_CHANNEL)
        {
            _bottomPianoEventList.Add(e);
        }
        else if (channel == DRUM_CHANNEL)
        {
            _drumEventList.Add(e);
        }
        else { 
            _controlTrack.Add(e);
        }
    }

    public void stopRecord()
    {
        long currentTick = GetCurrentAbsoluteTime();
        // Only the flag is cleared; events stay in memory until saveRecordFile exports and clears
        // them.
        isRecording = false;
    }

    public long GetCurrentAbsoluteTime()
    {
        // Milliseconds since startRecord, converted with every recorded tempo change at 96 PPQN.
        long time = MidiUtils.CurrentTimeMillis() - mStartTime;
        return (long)MidiUtils.MsToTicks(_temposList,0,time, DEFAULT_PPQN);
    }

}
