// Stand-in for the native MIDI sound engine (SoundPlugin): no audio here. It keeps each
// channel's bank, program, sounding notes, controllers and pitch bend, and the effects' states
// and parameters, and logs each sound it would make ("SoundEngine: ..."). Bank 128 is the
// percussion bank (drums, channel 9).
using System.Collections.Generic;
using UnityEngine;

namespace SoundPlugin
{
    public class SoundEnginePlugin
    {
        private const int Channels = 16;

        private readonly int[] banks = new int[Channels];
        private readonly int[] programs = new int[Channels];
        private readonly int[] pitchBends = new int[Channels];
        private readonly HashSet<int>[] soundingNotes = new HashSet<int>[Channels];
        private readonly Dictionary<int, int>[] controllers = new Dictionary<int, int>[Channels];

        private bool echoOn, distortionOn, reverbOn;
        private float echoWetDryMix, echoFeedback, echoDelay;
        private float distortionEdge, distortionPostEQBandwidth, distortionPreLowpassCutoff;
        private float reverbMix, reverbTime, reverbHighFreqRTRatio;

        public SoundEnginePlugin()
        {
            for (int i = 0; i < Channels; i++)
            {
                soundingNotes[i] = new HashSet<int>();
                controllers[i] = new Dictionary<int, int>();
            }
        }

        public void LoadMidiPlayer(int channel, int bank, int program)
        {
            banks[channel] = bank;
            programs[channel] = program;
            Log("LoadMidiPlayer channel " + channel + " bank " + bank + " program " + program);
        }

        public int getProgramId(int channel)
        {
            return programs[channel];
        }

        public int getBankId(int channel)
        {
            return banks[channel];
        }

        public void NoteOn(int channel, int note, int velocity)
        {
            soundingNotes[channel].Add(note);
            Log("NoteOn channel " + channel + " note " + note + " velocity " + velocity
                + " (bank " + banks[channel] + " program " + programs[channel] + ")");
        }

        public void NoteOff(int channel, int note)
        {
            soundingNotes[channel].Remove(note);
            Log("NoteOff channel " + channel + " note " + note);
        }

        public void PitchBend(int channel, int value)
        {
            pitchBends[channel] = value;
            Log("PitchBend channel " + channel + " value " + value);
        }

        public void ControlChange(int channel, int controller, int value)
        {
            controllers[channel][controller] = value;
            Log("ControlChange channel " + channel + " controller " + controller + " value " + value);
        }

        public void ProgramChange(int channel, int bank, int program)
        {
            banks[channel] = bank;
            programs[channel] = program;
            Log("ProgramChange channel " + channel + " bank " + bank + " program " + program);
        }

        public void AllNotesOff()
        {
            foreach (HashSet<int> notes in soundingNotes)
            {
                notes.Clear();
            }
            Log("AllNotesOff");
        }

        public void SetFxEchoState(bool state)
        {
            echoOn = state;
            Log("Echo " + OnOff(state));
        }

        public void SetFxEchoParams(float fWetDryMix, float fFeedback, float fDelay)
        {
            echoWetDryMix = fWetDryMix;
            echoFeedback = fFeedback;
            echoDelay = fDelay;
            Log("Echo params wetdry " + fWetDryMix + " feedback " + fFeedback + " delay " + fDelay);
        }

        public void SetFxDistortionState(bool state)
        {
            distortionOn = state;
            Log("Distortion " + OnOff(state));
        }

        public void SetFxDistortionParams(float fEdge, float fPostEQBandwidth, float fPreLowpassCutoff)
        {
            distortionEdge = fEdge;
            distortionPostEQBandwidth = fPostEQBandwidth;
            distortionPreLowpassCutoff = fPreLowpassCutoff;
            Log("Distortion params edge " + fEdge + " posteqbandwidth " + fPostEQBandwidth
                + " prelowpasscutoff " + fPreLowpassCutoff);
        }

        public void SetFxReverbState(bool state)
        {
            reverbOn = state;
            Log("Reverb " + OnOff(state));
        }

        public void SetFxReverbParams(float fReverbMix, float fReverbTime, float fHighFreqRTRatio)
        {
            reverbMix = fReverbMix;
            reverbTime = fReverbTime;
            reverbHighFreqRTRatio = fHighFreqRTRatio;
            Log("Reverb params mix " + fReverbMix + " time " + fReverbTime
                + " highfreqrtratio " + fHighFreqRTRatio);
        }

        private static string OnOff(bool state)
        {
            return state ? "on" : "off";
        }

        private static void Log(string message)
        {
            Debug.Log("SoundEngine: " + message);
        }
    }
}
