/*
 * Enumerations for animation playback: the play direction, how playback repeats or ends, and how
 * animation state is treated on undo.
 */
namespace GalraLin
{
    public enum AnimationDirection
    {
        Forward,
        Backward
    }

    public enum AnimationBehavior
    {
        Never,
        Repeat,
        Once,
        Oscillate
    }

    public enum AnimationUndoStateBehavior
    {
        SaveCue,
        SaveCueAndTime,
        Reset,
        Ignore,
        GoIdle
    }
}
