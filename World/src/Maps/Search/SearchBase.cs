/*
 * Base for strategies that pick an element's next direction on a level and report a step count
 * through stepsTaken.
 */
namespace World.Maps.Search
{
    public abstract class SearchBase
    {
        public Level Level { get; private set; }

        public SearchBase(Level level)
        {
            Level = level;
        }

        public abstract GalraLin.Direction GetDirection(Microsoft.Xna.Framework.Point startLocation, Microsoft.Xna.Framework.Point endMapLocation, IsPassable isPassable, GalraLin.Direction facing, out int stepsTaken);
    }
}
