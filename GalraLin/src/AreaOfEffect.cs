/*
 * Two area-of-effect options, named Single and Five; Single is the zero default.
 */
namespace GalraLin
{
    public enum AreaOfEffect
    {
        Single,
        Five
    }
}
