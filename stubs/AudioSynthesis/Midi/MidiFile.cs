// Stands in for AudioSynthesis' MidiFile: reads a standard MIDI file with NAudio and keeps the
// events of all its tracks merged in time order, their times turned from ticks into
// milliseconds through the file's tempo changes (120 BPM until the first).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Midi;

namespace AudioSynthesis.Midi {
    public class MidiFile {
        internal readonly List<MidiMessage> Messages = new List<MidiMessage>();

        public MidiFile(IResource resource) {
            NAudio.Midi.MidiFile file;
            using (Stream stream = resource.OpenResourceForRead()) {
                file = new NAudio.Midi.MidiFile(stream, false);
            }

            int ppqn = file.DeltaTicksPerQuarterNote;
            double msPerTick = 500.0 / ppqn;
            double ms = 0;
            long tick = 0;
            // OrderBy is stable: events at the same tick keep their track and file order.
            foreach (MidiEvent midiEvent in file.Events.SelectMany(track => track)
                         .OrderBy(e => e.AbsoluteTime)) {
                ms += (midiEvent.AbsoluteTime - tick) * msPerTick;
                tick = midiEvent.AbsoluteTime;
                int delta = (int)Math.Round(ms);

                if (midiEvent is TempoEvent tempo) {
                    msPerTick = tempo.MicrosecondsPerQuarterNote / 1000.0 / ppqn;
                    byte bpm = (byte)Math.Round(60000000.0 / tempo.MicrosecondsPerQuarterNote);
                    Messages.Add(new MidiMessage(delta, 0, 255, 81, bpm));
                }
                else if ((int)midiEvent.CommandCode < 0xF0) {
                    // A channel event: status, data1 and data2 in the low three bytes.
                    int raw = midiEvent.GetAsShortMessage();
                    Messages.Add(new MidiMessage(delta, (byte)(raw & 0x0F), (byte)(raw & 0xF0),
                        (byte)((raw >> 8) & 0x7F), (byte)((raw >> 16) & 0x7F)));
                }
            }
        }
    }
}
