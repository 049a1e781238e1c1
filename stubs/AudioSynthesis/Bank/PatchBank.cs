// Stands in for AudioSynthesis' PatchBank (an instrument bank). The game only declares fields of
// this type; the sound comes from the native sound engine, so the type holds nothing.
namespace AudioSynthesis.Bank {
    public class PatchBank {
    }
}
