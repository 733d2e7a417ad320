using System;

namespace TalteroAudio
{
    /// <summary>
    /// A piece of music with an optional intro, played once, and a looping body.
    /// </summary>
    public interface ITune
    {
        bool HasIntro { get; }
        bool HasBody { get; }
        TimeSpan IntroDuration { get; }

        void PlayIntro();
        void PlayBody();
        void Stop();
        void ChangeVolume(float volume);
    }
}
