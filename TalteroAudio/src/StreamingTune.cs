/*
 * Plays an intro song and a body song through the static MediaPlayer. Volume, repeat mode and Stop
 * therefore act on the one shared player, not on this tune alone. The caller supplies the intro
 * length, and the one-argument constructor builds a tune with a body only.
 */
using Microsoft.Xna.Framework.Media;
using System;

namespace TalteroAudio
{
    /// <summary>
    /// A tune that streams its intro and body through the media player.
    /// </summary>
    public class StreamingTune : ITune, IDisposable
    {
        private Song _body;
        private Song _intro;

        public bool HasBody
        {
            get { return _body != null; }
        }

        public bool HasIntro
        {
            get { return _intro != null; }
        }

        public TimeSpan IntroDuration { get; private set; }

        public StreamingTune(Song body)
            :this(null, body, TimeSpan.Zero)
        {

        }

        public StreamingTune(Song intro, Song body, TimeSpan introDuration)
        {
            _intro = intro;
            _body = body;

            if (_intro != null)
                IntroDuration = introDuration;
        }

        public void ChangeVolume(float volume)
        {
            MediaPlayer.Volume = Math.Max(0.0f, volume);
        }

        public void PlayBody()
        {
            // The body repeats, while the intro plays once so the caller can switch to the body
            // when it ends.
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(_body);
        }

        public void PlayIntro()
        {
            MediaPlayer.IsRepeating = false;
            // A null intro is passed straight to the player, so callers check HasIntro first.
            MediaPlayer.Play(_intro);
        }

        public void Stop()
        {
            MediaPlayer.Stop();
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
