/*
 * Carries the details of a finished move. Set overwrites all four values at once, so one instance
 * can be refilled rather than rebuilt for each move.
 */
using World.Maps;
using GalraLin;

namespace World.Elements
{
    public class ElementMovingFinishedEventArgs
    {
        public Direction DirectionMovedFrom { get; private set; }
        public Tile MovedToTile { get; private set; }
        public Tile MovedFromTile { get; private set; }
        private Element Element { set; get; }

        public void Set(Element element, Direction direction, Tile movedToTile, Tile movedFromTile)
        {
            Element = element;
            DirectionMovedFrom = direction;
            MovedToTile = movedToTile;
            MovedFromTile = movedFromTile;
        }
    }
}
