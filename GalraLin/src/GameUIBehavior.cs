/*
 * How a game UI element is presented: FlyIn, which is the default, Hide or Show.
 */
namespace GalraLin
{
    public enum GameUIBehavior
    {
        FlyIn,
        Hide,
        Show
    }
}
