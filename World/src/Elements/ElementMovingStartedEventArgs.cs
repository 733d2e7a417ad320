using World.Maps;
using GalraLin;

namespace World.Elements
{
    /// <summary>
    /// Reusable payload filled by Set; every field is overwritten on each call.
    /// </summary>
    public class ElementMovingStartedEventArgs
    {
        public Direction DirectionMoving { get; private set; }

        public Tile MovingToTile { get; private set; }

        public Tile MovingFromTile { get; private set; }

        /// <summary>
        /// Voluntary moves are the player's own moves; Veltatia treats any other type as a forced move and
        /// skips the undo step for it.
        /// </summary>
        public MovementType MovementType { get; private set; }

        /// <summary>
        /// Stored but never read in this class.
        /// </summary>
        private Element Element { set; get; }

        public void Set(Element element, Direction direction, Tile movingToTile, Tile movingFromTile, MovementType movementType)
        {
            Element = element;
            DirectionMoving = direction;
            MovingToTile = movingToTile;
            MovingFromTile = movingFromTile;
            MovementType = movementType;
        }
    }
}
