// Stands in for AudioSynthesis' Synthesizer. The game only declares fields of this type; the
// sound comes from the native sound engine, so the type holds nothing.
namespace AudioSynthesis.Synthesis {
    public class Synthesizer {
    }
}
