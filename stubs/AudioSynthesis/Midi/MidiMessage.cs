// Stands in for AudioSynthesis' MidiMessage: one event of a MIDI file, its time in milliseconds
// from the start. command is the status without its channel (0x80 note off, 0x90 note on,
// 0xB0 controller, 0xC0 program, 0xE0 pitch bend), or 255 for a tempo, whose data1 is 81 and
// data2 the tempo in BPM. A pitch bend's data1 holds the low and data2 the high 7 bits.
namespace AudioSynthesis.Midi {
    public class MidiMessage {
        public byte channel;
        public byte command;
        public byte data1;
        public byte data2;
        public int delta;

        public MidiMessage(int delta, byte channel, byte command, byte data1, byte data2) {
            this.delta = delta;
            this.channel = channel;
            this.command = command;
            this.data1 = data1;
            this.data2 = data2;
        }

        public bool isNoteOn() {
            return command == 0x90 && data2 > 0;
        }

        public bool isNoteOff() {
            return command == 0x80 || (command == 0x90 && data2 == 0);
        }

        public bool isCC() {
            return command == 0xB0;
        }
    }
}
