/*
 * Two font sizes, Small and Big; Small is the zero default.
 */
namespace GalraLin
{
    public enum FontSize
    {
        Small,
        Big
    }
}
