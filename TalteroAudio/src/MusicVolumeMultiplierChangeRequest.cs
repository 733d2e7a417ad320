using GalraLin.Events;

namespace TalteroAudio
{
    /// <summary>
    /// Asks the tune player to scale the music volume. A single shared instance is reused for every
    /// publish.
    /// </summary>
    public class MusicVolumeMultiplierChangeRequest
    {
        private static MusicVolumeMultiplierChangeRequest _instance = new MusicVolumeMultiplierChangeRequest();

        public float VolumeMultiplier { get; private set; }

        public static void Raise(float volumeMultiplier)
        {
            _instance.VolumeMultiplier = volumeMultiplier;

            EventAggregator.Publish(_instance);
        }
    }
}
