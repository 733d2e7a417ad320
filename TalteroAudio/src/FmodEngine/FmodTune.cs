/*
 * Plays an FMOD event as a tune through one instance that PlayBody creates on first use, with the
 * stored volume, and then starts. Stop fades the instance out, releases it and drops it, so the
 * next play creates a fresh one.
 */
using FMOD.Studio;
using System;

namespace TalteroAudio.FmodEngine
{
    /// <summary>
    /// A tune that is one looping FMOD event, with no separate intro.
    /// </summary>
    public class FmodTune : ITune
    {
        private EventDescription _description;
        private EventInstance _instance;
        private float _volume = 1.0f;

        public FmodTune(EventDescription description)
        {
            _description = description;
        }

        public bool HasIntro
        {
            get { return false; }
        }

        public bool HasBody
        {
            get { return true; }
        }

        public TimeSpan IntroDuration
        {
            get { return TimeSpan.Zero; }
        }

        public void PlayIntro()
        {
            // With no intro, asking for the intro starts the body.
            PlayBody();
        }

        public void PlayBody()
        {
            if (_instance == null)
            {
                _description.createInstance(out _instance);
                _instance.setVolume(_volume);
            }

            _instance.start();
        }

        public void Stop()
        {
            if (_instance != null)
            {
                _instance.stop(STOP_MODE.ALLOWFADEOUT);
                _instance.release();
                _instance = null;
            }
        }

        public void ChangeVolume(float volume)
        {
            // Kept so that an instance created later starts at this volume.
            _volume = volume;
            _instance?.setVolume(volume);
        }
    }
}
