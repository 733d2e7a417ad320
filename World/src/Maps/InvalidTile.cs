/*
 * A Tile built with -1, -1 and FlowType.None whose element and state overrides do nothing.
 * Registering, unregistering, arriving elements and state updates therefore have no effect on it.
 */
namespace World.Maps
{
    using GalraLin.Flows;

    using Element = World.Elements.Element;

    public class InvalidTile : Tile
    {
        #region Constructors

        public InvalidTile()
            : base(-1, -1, FlowType.None)
        {
        }

        public override void ElementFinishedMovingToTile(Element element)
        {

        }

        public override void RegisterElement(Element element, bool quiet = false)
        {

        }

        public override void UnregisterElement(Element element, bool quiet = false)
        {

        }

        public override void UpdateTileStates(bool quiet = false)
        {

        }

        #endregion
    }
}
