/*
 * Lists three ads states: Disabled, which is the zero default, then Connecting and Active.
 */
namespace GalraLin
{
    public enum AdsStatus
    {
        Disabled,
        Connecting,
        Active
    }
}
