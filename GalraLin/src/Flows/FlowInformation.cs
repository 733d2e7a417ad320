/*
 * Value type that holds a flow entry's grid position, rotation, transparency flag and hashcode.
 * Orientation can only be written: the stored value has no getter.
 */
namespace GalraLin.Flows
{
    public struct FlowInformation
    {
        #region Private Variables

        private FlowOrientation _orientation;

        #endregion Private Variables

        #region Public Properties

        public int X { get; set; }
        public int Y { get; set; }
        public float Rotation { get; set; }
        public bool HasTransparentPixels { get; set; }
        public FlowOrientation Orientation { set { _orientation = value; } }
        public int Hashcode { get; set; }

        #endregion Public Properties
    }
}
