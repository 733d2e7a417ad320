/*
 * Wraps a looping body sound and an optional one-shot intro sound as a tune, with one instance of
 * each made from the given effects. PlayIntro and PlayBody each stop the other instance first, so
 * only one of the two is heard at a time. The caller decides when to move from intro to body, and
 * IntroDuration lets it time that switch. Dispose releases the instances but not the effects
 * passed in.
 */
using GalraLin;
using Microsoft.Xna.Framework.Audio;
using System;

namespace TalteroAudio
{
    /// <summary>
    /// A Tune that manages the playback of intro and body SoundEffects.
    /// </summary>
    public class SoundEffectTune : IDisposable, ITune
    {
        private SoundEffectInstance _body;
        private SoundEffectInstance _intro;

        public bool HasIntro
        {
            get { return _intro != null; }
        }

        public bool HasBody
        {
            get { return _body != null; }
        }

        public TimeSpan IntroDuration { get; private set; }

        public SoundEffectTune(SoundEffect body, SoundEffect intro = null)
        {
            _body = body.CreateInstance();
            // The body repeats until it is stopped, while the intro instance keeps its default
            // single play.
            _body.IsLooped = true;

            if (intro != null)
            {
                // Without an intro, IntroDuration stays at TimeSpan.Zero.
                IntroDuration = intro.Duration;
                _intro = intro.CreateInstance();
            }
        }

        public void PlayIntro()
        {
            _body?.Stop();
            _intro?.Play();
        }

        public void PlayBody()
        {
            _intro?.Stop();
            _body?.Play();
        }

        public void Stop()
        {
            _body?.Stop();
            _intro?.Stop();
        }

        public void ChangeVolume(float volume)
        {
            // Negative volumes are raised to 0, so a value pushed below zero, such as -0.05, mutes
            // the tune and is not passed on.
            if (_intro != null)
                _intro.Volume = Math.Max(0.0f, volume);
            
            if (_body != null)
                _body.Volume = Math.Max(0.0f, volume);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_body != null)
                {
                    _body.Dispose();
                    _body = null;
                }

                if (_intro != null)
                {
                    _intro.Dispose();
                    _intro = null;
                }
            }
        }
    }
}
