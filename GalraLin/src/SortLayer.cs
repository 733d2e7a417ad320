/*
 * Sort layers. Middle is declared first, so it is the zero default.
 */
namespace GalraLin
{
    public enum SortLayer
    {
        Middle,
        Background,
        Foreground
    }
}
