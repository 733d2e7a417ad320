using System;

namespace TalteroAudio
{
    /// <summary>
    /// A volume that can be muted: Volume is RawVolume while enabled and 0 while not. VolumeChanged
    /// passes the effective volume each time either changes.
    /// </summary>
    public class VolumeSettings
    {
        private bool _isEnabled = true;
        private float _rawVolume = 1.0f;

        public event EventHandler<float> VolumeChanged;

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    VolumeChanged?.Invoke(this, Volume);
                }
            }
        }

        public float RawVolume
        {
            get { return _rawVolume; }
        }

        /// <summary>
        /// Setting it stores the raw volume, clamped to 0..1, even while muted.
        /// </summary>
        public float Volume
        {
            get { return _isEnabled ? _rawVolume : 0.0f; }
            set
            {
                float volume = Math.Clamp(value, 0.0f, 1.0f);

                if (_rawVolume != volume)
                {
                    _rawVolume = volume;
                    VolumeChanged?.Invoke(this, Volume);
                }
            }
        }
    }
}
