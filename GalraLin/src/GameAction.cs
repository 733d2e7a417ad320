/*
 * Three game actions: Nothing, which is the zero default, then Destroy and Fall.
 */
namespace GalraLin
{
    public enum GameAction
    {
        Nothing,
        Destroy,
        Fall
    }
}
