/*
 * Chooses a single step along a line for an element, ignoring the end location. It keeps going in
 * the facing direction if that neighbour is passable, otherwise it reverses.
 */
using Microsoft.Xna.Framework;
using World.Maps;


namespace World.Maps.Search
{
    public class BackAndForthSearch : SearchBase
    {
        public BackAndForthSearch(Level level) : base(level)
        {
        }

        public override GalraLin.Direction GetDirection(Point startLocation, Point endMapLocation, IsPassable isPassable, GalraLin.Direction facing, out int stepsTaken)
        {
            stepsTaken = 0;

            // Without a facing there is no line to follow, so the result is None with 0 steps.
            if (facing == GalraLin.Direction.None)
            {
                return GalraLin.Direction.None;
            }

            GalraLin.Direction checkDirection = facing;
            Point checkLocation = startLocation + DirectionXNAInterop.PointFromDirection(checkDirection);
            if (isPassable(Level[checkLocation]))
            {
                stepsTaken = 1;
                return checkDirection;
            }
            checkDirection = GalraLin.DirectionUtilities.GetOppositeDirection(checkDirection);
            checkLocation = startLocation + DirectionXNAInterop.PointFromDirection(checkDirection);
            if (isPassable(Level[checkLocation]))
            {
                stepsTaken = 1;
                return checkDirection;
            }

            // Both ahead and behind are blocked; the element stays put and stepsTaken remains 0.
            return GalraLin.Direction.None;
        }
    }
}
