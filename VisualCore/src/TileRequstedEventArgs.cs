/*
 * Raise reuses one shared instance: it clears RequestedTile, publishes the instance through
 * EventAggregator and returns it. Subscribers fill RequestedTile, and the next Raise overwrites
 * both fields.
 */
using Microsoft.Xna.Framework;
using GalraLin.Events;

using World.Maps;

namespace VisualCore
{
    public class TileRequstedEventArgs
    {
        #region Fields

        private static TileRequstedEventArgs _instance = new TileRequstedEventArgs();

        /// <summary>
        /// The map location of the requested tile.
        /// </summary>
        public Point MapLocation { get; set; }

        public Tile RequestedTile { get; set; }

        #endregion

        #region Methods

        public static TileRequstedEventArgs Raise(Point mapLocation)
        {
            _instance.MapLocation = mapLocation;
            _instance.RequestedTile = null;

            EventAggregator.Publish(_instance);

            return _instance;
        }

        #endregion
    }
}
