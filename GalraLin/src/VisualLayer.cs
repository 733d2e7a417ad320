/*
 * Two visual layers, Game and UI; Game is the zero default.
 */
namespace GalraLin
{
    public enum VisualLayer
    {
        Game,
        UI
    }
}
