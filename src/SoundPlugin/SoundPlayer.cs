/*
 * Drives a SoundEnginePlugin for one fixed MIDI channel. The constructor loads an instrument for
 * that channel, and the note, pitch, controller and program calls then forward with the stored
 * channel number. The effect setters and AllNotesOff pass no channel, so they act on the engine as
 * a whole and affect every SoundPlayer that shares it.
 */
using UnityEngine;


namespace SoundPlugin
{
    public class SoundPlayer
    {
        private SoundEnginePlugin _soundEngine;
        /// <summary>
        /// Set once in the constructor, and every per-channel call forwards it, so two players on
        /// the same engine and channel drive the same channel.
        /// </summary>
        private int _channel;

        /// <summary>
        /// Calls the engine during construction, so the engine must be ready to load a player
        /// before any SoundPlayer is created.
        /// </summary>
        public SoundPlayer(SoundEnginePlugin soundEngine, int channel, int bank, int program)
        {
            _soundEngine = soundEngine;
            _channel = channel;
            _soundEngine.LoadMidiPlayer(_channel, bank, program);
        }

        /// <summary>
        /// Asks the engine rather than a stored field, so after ProgramChange this reflects the new
        /// program instead of the constructor's value.
        /// </summary>
        public int getProgramId()
        {
            return _soundEngine.getProgramId(_channel);
        }

        public int getBank()
        {
            return _soundEngine.getBankId(_channel);
        }

        /// <summary>
        /// There are no range checks here, and note and velocity reach the engine unchanged.
        /// </summary>
        public void NoteOn(int note, int velocity)
        {
            _soundEngine.NoteOn(_channel, note, velocity);
        }

        public void NoteOff(int note)
        {
            _soundEngine.NoteOff(_channel, note);
        }

        public void PitchBend(int value)
        {
            _soundEngine.PitchBend(_channel, value);
        }

        public void ControlChange(int controller, int value)
        {
            _soundEngine.ControlChange(_channel, controller, value);
        }

        public void ProgramChange(int bank, int program)
        {
            _soundEngine.ProgramChange(_channel, bank, program);
        }

        /// <summary>
        /// The engine call takes no channel, so this is not limited to this player's channel.
        /// </summary>
        public void AllNotesOff()
        {
            _soundEngine.AllNotesOff();
        }

        /// <summary>
        /// Effect state and parameters are not tied to _channel, so switching echo here changes it
        /// for every player on the same engine.
        /// </summary>
        public void setFxEchoState(bool state)
        {
            _soundEngine.SetFxEchoState(state);
        }

        public void SetFxEchoParams(float fWetDryMix, float fFeedback, float fDelay)
        {
            _soundEngine.SetFxEchoParams(fWetDryMix, fFeedback, fDelay);
        }

        public void setFxDistortionState(bool state)
        {
            _soundEngine.SetFxDistortionState(state);
        }

        //Distortion
        public void SetFxDistortionParams(float fEdge, float fPostEQBandwidth, float fPreLowpassCutoff)
        {
            _soundEngine.SetFxDistortionParams(fEdge, fPostEQBandwidth, fPreLowpassCutoff);
        }

          
        public void setFxReverbState(bool state)
        {
            _soundEngine.SetFxReverbState(state);
        }

        public void SetFxReverbParams(float fReverbMix, float fReverbTime, float fHighFreqRTRatio)
        {
            _soundEngine.SetFxReverbParams(fReverbMix, fReverbTime, fHighFreqRTRatio);
        }
    } // end class SoundPlayer
}
