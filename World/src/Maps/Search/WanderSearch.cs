/*
 * Picks a one-step move for an element with no goal, ignoring the end location.
 */
using System.Collections.Generic;
using GalraLin;
using Microsoft.Xna.Framework;


namespace World.Maps.Search
{
    public class WanderSearch : SearchBase
    {
        /// <summary>
        /// This list is static, so it is shared by all instances and overwritten on each call.
        /// </summary>
        private static List<Direction> _directionsToTry = new List<Direction>(DirectionUtilities.CardinalDirections);

        public WanderSearch(Level level) : base(level)
        {
        }

        public override Direction GetDirection(Point startLocation, Point endMapLocation, IsPassable isPassable, Direction facing, out int stepsTaken)
        {
            // An element with no facing is treated as facing South.
            if (facing == Direction.None)
            {
                facing = Direction.South;
            }

            // Directions are tried in this order: ahead, one side, the other side, then back.
            // Reversing is therefore the last resort.
            _directionsToTry[0] = facing;
            _directionsToTry[1] = DirectionUtilities.GetNextCardinalDirection(facing);
            _directionsToTry[2] = DirectionUtilities.GetOppositeDirection(_directionsToTry[1]);
            _directionsToTry[3] = DirectionUtilities.GetOppositeDirection(facing);

            for (int i = 0; i < _directionsToTry.Count; i++)
            {
                Direction checkDirection = _directionsToTry[i];
                Point checkPoint = startLocation + DirectionXNAInterop.PointFromDirection(checkDirection);
                if (isPassable(Level[checkPoint]))
                {
                    stepsTaken = 1;
                    return checkDirection;
                }
            }

            // Every neighbour is blocked, so there is no move and stepsTaken is 0.
            stepsTaken = 0;
            return Direction.None;
        }
    }
}
