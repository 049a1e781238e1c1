// Stands in for AudioSynthesis' IResource: a named resource (a MIDI file) the library reads
// from a stream. The game implements it with StreamingAssetResouce.
using System.IO;

namespace AudioSynthesis {
    public interface IResource {
        string GetName();

        Stream OpenResourceForRead();
    }
}
