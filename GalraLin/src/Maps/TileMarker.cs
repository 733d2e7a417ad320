/*
 * Map marker for a tile. It adds nothing to MapMarker beyond a parameterless constructor.
 */
namespace GalraLin.Maps
{
    public class TileMarker : MapMarker
    {
        #region Constructors

        public TileMarker() 
            : base() { }

        #endregion Constructors
    }
}
