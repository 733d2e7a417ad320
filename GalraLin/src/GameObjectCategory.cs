/*
 * Object categories. Particles, not None, has the zero value, so an unset field reads as
 * Particles.
 */
namespace GalraLin
{
    public enum GameObjectCategory
    {
        Particles,
        None,
        Tiles,
        Flows,
        Actors,
        Stickers,
        Sounds,
        Music
    }
}
