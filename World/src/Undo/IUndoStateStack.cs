/*
 * Contract for an undo state stack exposing one member, Reset.
 */
namespace World.Undo
{
    public interface IUndoStateStack
    {
        void Reset();
    }
}
