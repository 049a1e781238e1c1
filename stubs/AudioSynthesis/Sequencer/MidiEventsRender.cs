// Stands in for AudioSynthesis' MidiEventsRender: what the sequencer calls as it plays
// (MidiPlayer implements it).
using System.Collections.Generic;
using AudioSynthesis.Midi;

namespace AudioSynthesis.Sequencer {
    public interface MidiEventsRender {
        void render(List<MidiMessage> midiMessageList);

        void populateNote(List<MidiMessage> midiMessageList);

        void OnSecondsUpdate(int timeInMs);

        void OnPopulateSecondsUpdate(int timeInMs);

        void OnSequencerPlaybackStop(bool manualStop);
    }
}
