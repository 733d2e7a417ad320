using GalraLin.Events;
using System;

namespace TalteroAudio
{
    /// <summary>
    /// Asks the tune player to fade the music out over FadeTime. A single shared instance is reused
    /// for every publish.
    /// </summary>
    public class MusicFadeOutRequest
    {
        private static MusicFadeOutRequest _instance = new MusicFadeOutRequest();

        public TimeSpan FadeTime { get; private set; }

        public static void Raise(TimeSpan fadeTime)
        {
            _instance.FadeTime = fadeTime;

            EventAggregator.Publish(_instance);
        }
    }
}
