/*
 * Turns music events into playback. A cue request looks up a tune named after the MusicKind in the
 * content library and plays it. A multiplier request changes the volume, and a fade-out request
 * starts a timed fade. Update must run every frame: it pumps the FmodEngine, lowers the multiplier
 * during a fade and starts the body just before the intro ends. The volume sent to the current
 * tune is the multiplier times the system volume, recomputed when either changes.
 */
using GalraLin;
using GalraLin.Events;
using GalraLin.Kinds;
using Microsoft.Xna.Framework;
using System;

namespace TalteroAudio
{
    /// <summary>
    /// Plays the tune for the cued MusicKind, moves from intro to body, and fades out on request.
    /// Update must be called every frame for the fade, the intro switch and the audio engine's
    /// own work to happen. It listens
    /// for requests from creation until Dispose.
    /// </summary>
    public class TunePlayer : IDisposable
    {
        private VolumeSettings _volumeSettings;

        /// <summary>
        /// True only while the intro plays and Update should count down to the body.
        /// </summary>
        private bool _isPlayingIntro;
        private bool _isFading;
        private TimeSpan _fadeTime;
        private TimeSpan _fadeTimeRemaining;
        /// <summary>
        /// The cutoff point at which the tune player starts the body tune.
        /// </summary>
        private TimeSpan _introTimeThreshhold = new TimeSpan(0, 0, 0, 0, 10);
        private TimeSpan _introTimeRemaining;

        /// <summary>
        /// The type of MusicKind to which the player will use to query the library for a computed tune name.
        /// </summary>
        private MusicKind _musicKind;

        private IContentLibrary _tuneLibrary;
        public IContentLibrary TuneLibrary
        {
            get { return _tuneLibrary; }
            set
            {
                if (_tuneLibrary != value)
                    _tuneLibrary = value;
            }
        }

        private ITune _currentTune;
        public ITune CurrentTune
        {
            get { return _currentTune; }
            set
            {
                // Changing the tune stops the old one and resets intro tracking, and the new tune
                // gets the current volume at once.
                if (_currentTune != value)
                {
                    if (_currentTune != null)
                        _currentTune.Stop();

                    _isPlayingIntro = false;
                    _currentTune = value;

                    if (CurrentTune != null)
                    {
                        _introTimeRemaining = _currentTune.IntroDuration;
                        ChangeVolume();
                    }
                    else _introTimeRemaining = TimeSpan.Zero;
                }
            }
        }

        private float _volumeMultiplier;
        public float VolumeMultiplier
        {
            get { return _volumeMultiplier; }
            set
            {
                if (_volumeMultiplier != value)
                {
                    _volumeMultiplier = value;
                    ChangeVolume();
                }
            }
        }

        public bool IsPlaying { get; private set; }

        public TunePlayer(VolumeSettings volumeSettings)
        {
            // Assigned before _volumeSettings; this works because ChangeVolume reads the settings
            // only when a tune exists.
            VolumeMultiplier = 1.0f;
            _volumeSettings = volumeSettings;
            _volumeSettings.VolumeChanged += VolumeSettings_VolumeChanged;

            EventAggregator.Subscribe<MusicCueRequest>(MusicCued);
            EventAggregator.Subscribe<MusicVolumeMultiplierChangeRequest>(MusicVolumeMultiplierChanged);
            EventAggregator.Subscribe<MusicFadeOutRequest>(MusicFadingOut);
        }

        private void MusicFadingOut(MusicFadeOutRequest e)
        {
            _isFading = true;
            _fadeTime = _fadeTimeRemaining = e.FadeTime;
        }

        private void MusicVolumeMultiplierChanged(MusicVolumeMultiplierChangeRequest e)
        {
            VolumeMultiplier = e.VolumeMultiplier;
        }

        private void MusicCued(MusicCueRequest e)
        {
            // Any cue cancels a running fade.
            StopFade();

            if (e.MusicKind == MusicKind.None)
            {
                _musicKind = e.MusicKind;
                Stop();
            }
            else if (_musicKind == e.MusicKind)
            {
                // Restores full volume after an earlier fade.
                VolumeMultiplier = 1;
                // A repeated cue for the same kind restarts the tune only when Reset is set or
                // playback has stopped; otherwise the tune keeps playing.
                if (e.Reset || !IsPlaying)
                {
                    Stop();
                    Play();
                }
            }
            else
            {
                VolumeMultiplier = 1;
                ChangeVolume();
                _musicKind = e.MusicKind;

                // The kind is recorded even without a library, so a later cue for the same kind
                // takes the restart path instead of a lookup.
                if (TuneLibrary == null)
                    return;

                ITune tune;
                // The tune is looked up by the kind's enum name; if none is found, the current
                // tune and its playback are left as they were.
                if (TuneLibrary.TryGetReource<ITune>(e.MusicKind.ToString(), out tune))
                {
                    CurrentTune = tune;
                    Play();
                }
            }
        }

        private void VolumeSettings_VolumeChanged(object sender, float e)
        {
            ChangeVolume();
        }

        private void ChangeVolume()
        {
            CurrentTune?.ChangeVolume(VolumeMultiplier * _volumeSettings.Volume);
        }

        public void Play(bool skipIntro = false)
        {
            if (CurrentTune == null)
                return;

            IsPlaying = true;

            if (!skipIntro && CurrentTune.HasIntro)
            {
                CurrentTune.PlayIntro();
                _isPlayingIntro = true;
                // Each play of the intro resets the countdown to the tune's full IntroDuration.
                _introTimeRemaining = _currentTune.IntroDuration;
            }
            else
            {
                CurrentTune.PlayBody();
                _isPlayingIntro = false;
            }
        }

        public void Update(GameTime gameTime)
        {
            // The audio engine is updated every frame, whether or not music is playing.
            FmodEngine.FmodEngine.Update();

            if (_isFading)
            {
                // Each frame removes its share of the whole fade time from the multiplier. With a
                // 2000 ms fade and 16 ms frames, each frame removes 0.008, so a multiplier of 1
                // nears 0 as the time runs out and is then set to exactly 0.
                _fadeTimeRemaining -= gameTime.ElapsedGameTime;

                if (_fadeTimeRemaining <= TimeSpan.Zero)
                {
                    StopFade();
                    VolumeMultiplier = 0;
                }
                else
                    VolumeMultiplier -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / _fadeTime.TotalMilliseconds);
            }

            if (_isPlayingIntro)
            {
                _introTimeRemaining -= gameTime.ElapsedGameTime;

                // The body starts once 10 ms or less of the intro remains, so a 3 s intro switches
                // after about 2.99 s of game time. Play(true) clears the intro flag, so the switch
                // happens once.
                if (_introTimeRemaining <= _introTimeThreshhold)
                    Play(true);
            }
        }

        public void Stop()
        {
            // CurrentTune stays set, so Play can start it again.
            CurrentTune?.Stop();
            _isPlayingIntro = false;
            IsPlaying = false;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void StopFade()
        {
            _fadeTime = TimeSpan.Zero;
            _fadeTimeRemaining = TimeSpan.Zero;
            _isFading = false;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (CurrentTune != null)
                {
                    CurrentTune.Stop();
                    CurrentTune = null;
                }

                if (_volumeSettings != null)
                {
                    _volumeSettings.VolumeChanged -= VolumeSettings_VolumeChanged;
                    _volumeSettings = null;
                }

                // Ends the event handling that began in the constructor.
                EventAggregator.Unsubscribe<MusicCueRequest>(MusicCued);
                EventAggregator.Unsubscribe<MusicVolumeMultiplierChangeRequest>(MusicVolumeMultiplierChanged);
                EventAggregator.Unsubscribe<MusicFadeOutRequest>(MusicFadingOut);
            }
        }
    }
}
