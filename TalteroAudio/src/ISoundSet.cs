namespace TalteroAudio
{
    /// <summary>
    /// A sound effect that an event response plays.
    /// </summary>
    public interface ISoundSet
    {
        void Play();
    }
}
