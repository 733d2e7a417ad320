/*
 * Reasons an object can be destroyed, ranging from clean-up and undo to hazards such as burning or
 * gravity.
 */
namespace GalraLin
{
    public enum DestroyReason
    {
        CleanUp,
        Undone,
        Vaporize,
        Burned,
        Exit,
        Liquid,
        Whacked,
        Electrocuted,
        SnapTrapped,
        Gravity
    }
}
