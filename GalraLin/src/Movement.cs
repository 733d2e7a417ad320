/*
 * Movement types with Involuntary as the default, an Any/Even/Odd filter whose zero default is
 * Any, and orientations whose None value comes last.
 */
namespace GalraLin
{
    public enum MovementType
    {
        Involuntary,
        Voluntary,
        Scripted,
        Utility,
        Nothing,
        Jump,
        Torpid,
        UndoSnapShot
    }

    public enum Oddity
    {
        Any,
        Even,
        Odd
    }

    public enum Orientation
    {
        Horizontal,
        Vertical,
        None
    }
}
