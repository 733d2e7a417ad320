using GalraLin.Events;
using GalraLin.Kinds;

namespace TalteroAudio
{
    /// <summary>
    /// Asks the tune player for the music of a kind; Reset restarts it when it already plays. A
    /// single shared instance is reused for every publish.
    /// </summary>
    public class MusicCueRequest
    {
        private static MusicCueRequest _instance = new MusicCueRequest();

        public MusicKind MusicKind { get; private set; }
        public bool Reset { get; private set; }

        public static void Raise(MusicKind musicKind, bool reset = false)
        {
            _instance.MusicKind = musicKind;
            _instance.Reset = reset;

            EventAggregator.Publish(_instance);
        }
    }
}
