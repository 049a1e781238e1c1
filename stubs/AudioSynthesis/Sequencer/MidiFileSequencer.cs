// Stands in for AudioSynthesis' MidiFileSequencer: plays a loaded MidiFile as its owner feeds it
// elapsed milliseconds, handing each event to the render once when it falls due, and once
// ahead of time (PopulateTime, populateOffset ms ahead) to populateNote.
using System;
using System.Collections.Generic;
using System.Linq;
using AudioSynthesis.Midi;

namespace AudioSynthesis.Sequencer {
    public class MidiFileSequencer {
        private readonly MidiEventsRender render;
        private MidiFile midi;
        private double currentTime;
        private double populateTime;
        private int renderIndex;
        private int populateIndex;
        private bool paused;

        public MidiFileSequencer(MidiEventsRender render, float speed) {
            this.render = render;
            Speed = speed;
            BPM_VALUES = new List<MidiMessage>();
        }

        public int CurrentTime {
            get { return (int)Math.Floor(currentTime); }
        }

        public int PopulateTime {
            get { return (int)Math.Floor(populateTime); }
        }

        /// <summary>The time of the last event in ms.</summary>
        public int EndTime { get; private set; }

        /// <summary>The tempo messages of the loaded file.</summary>
        public List<MidiMessage> BPM_VALUES { get; private set; }

        /// <summary>Note-ons on the drum channel (9) in the loaded file.</summary>
        public int TotalDrumNotes { get; private set; }

        public bool IsPlaying { get; private set; }

        public float Speed { get; private set; }

        public void SetSpeed(float speed) {
            Speed = speed;
        }

        public void LoadMidi(MidiFile midi) {
            this.midi = midi;
            EndTime = midi.Messages.Count > 0 ? midi.Messages[midi.Messages.Count - 1].delta : 0;
            BPM_VALUES = midi.Messages.Where(m => m.command == 255 && m.data1 == 81).ToList();
            TotalDrumNotes = midi.Messages.Count(m => m.channel == 9 && m.isNoteOn());
        }

        public void UnloadMidi() {
            Stop();
            midi = null;
            currentTime = 0;
            populateTime = 0;
            EndTime = 0;
            BPM_VALUES = new List<MidiMessage>();
            TotalDrumNotes = 0;
        }

        public void Play(int start, int populateOffset) {
            if (midi == null) {
                return;
            }

            currentTime = start;
            populateTime = currentTime + populateOffset;
            renderIndex = midi.Messages.Count(m => m.delta < currentTime);
            populateIndex = midi.Messages.Count(m => m.delta < populateTime);
            paused = false;
            IsPlaying = true;
        }

        public void Restart(int start, int populateOffset) {
            Play(start, populateOffset);
        }

        public void Pause() {
            paused |= IsPlaying;
            IsPlaying = false;
        }

        public void Resume() {
            IsPlaying = paused;
            paused = false;
        }

        /// <summary>Stops without calling OnSequencerPlaybackStop; the caller reports it.</summary>
        public void Stop() {
            IsPlaying = false;
            paused = false;
        }

        public void FillMidiEventQueue(int ms) {
            if (!IsPlaying) {
                return;
            }

            currentTime += ms * Speed;
            populateTime += ms * Speed;

            List<MidiMessage> due = TakeUntil(ref renderIndex, currentTime);
            if (due.Count > 0) {
                render.render(due);
            }

            List<MidiMessage> populated = TakeUntil(ref populateIndex, populateTime);
            if (populated.Count > 0) {
                render.populateNote(populated);
            }

            render.OnSecondsUpdate(CurrentTime);
            render.OnPopulateSecondsUpdate(PopulateTime);

            if (currentTime > EndTime) {
                IsPlaying = false;
                render.OnSequencerPlaybackStop(false);
            }
        }

        private List<MidiMessage> TakeUntil(ref int index, double time) {
            List<MidiMessage> taken = new List<MidiMessage>();
            while (index < midi.Messages.Count && midi.Messages[index].delta <= time) {
                taken.Add(midi.Messages[index++]);
            }

            return taken;
        }
    }
}
