namespace Render
{
    /// <summary>
    /// Something whose updates stop while it is paused.
    /// </summary>
    public interface IPausable
    {
        bool IsPaused { get; }
    }
}
