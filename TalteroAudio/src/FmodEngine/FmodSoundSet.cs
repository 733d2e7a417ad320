using FMOD.Studio;

namespace TalteroAudio.FmodEngine
{
    /// <summary>
    /// A sound effect that is one FMOD event; each play starts a new instance at the SFX volume
    /// times VolumeMultiplier. A missing event plays nothing.
    /// </summary>
    public class FmodSoundSet : ISoundSet
    {
        private EventDescription _description;
        private VolumeSettings _volumeSettings;

        public float VolumeMultiplier { get; private set; }

        public FmodSoundSet(EventDescription description, float volumeMultiplier, VolumeSettings volumeSettings)
        {
            _description = description;
            VolumeMultiplier = volumeMultiplier;
            _volumeSettings = volumeSettings;
        }

        public void Play()
        {
            if (_description == null)
            {
                return;
            }

            EventInstance instance;
            _description.createInstance(out instance);
            instance.setVolume(_volumeSettings.Volume * VolumeMultiplier);
            instance.start();
            // Released at once: the instance goes when its sound ends.
            instance.release();
        }
    }
}
