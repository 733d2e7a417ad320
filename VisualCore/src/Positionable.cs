using Microsoft.Xna.Framework;

using GalraLin;

namespace VisualCore
{
    /// <summary>
    /// A paintable that has a Position, which means it can be drawn as a still seprate from a scene.
    /// </summary>
    /// <Roles>Player, NPCs, Enemies</Roles>
    public class Positionable
    {
        #region Fields

        bool _isFlat;

        #endregion

        #region Properties

        /// <summary>
        /// XmlIgnore keeps these runtime values out of XML serialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public virtual Vector3 Position { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public virtual Rectangle DestinationRectangle { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public virtual VisualLayer VisualLayer { get { return VisualLayer.Game; } }

        /// <summary>
        /// Denote whether this sprites depth is considered for draw ordering. 
        /// 
        /// If a sprite is flat, its depth is ignored during depth calculations and defaults to back.
        /// This alows key items not to lag behind other environment sprites that might have a higher 
        /// depth value, but are considered to be flats, such as grandstand spectators closed to bleachers.
        /// Only leave important Actors as non-flat; typically those that actually stand or walk on the 
        /// map and require draw priority given to depth calculations.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsFlat
        {
            get { return _isFlat; }
            set
            {
                // No work to be done for redundant sets
                if (_isFlat != value)
                {
                    _isFlat = value;
                    this.RaiseSortPositionChanged();
                }
            }
        }

        #endregion

        #region Methods

        public int GetDestinationCenterX()
        {
            // For example, left 84 and width 32 give 100.
            return DestinationRectangle.Left + DestinationRectangle.Width / 2;
        }

        public Vector3 GetXYPosition()
        {
            // Z is zeroed, giving the ground-plane position.
            return new Vector3(Position.X, Position.Y, 0);
        }

        public Point GetXYPositionAsPoint()
        {
            // Truncates toward zero, so -0.5 becomes 0.
            return new Point((int)Position.X, (int)Position.Y);
        }

        /// <summary>
        /// Allows for notifying registerd comparer the sort conditions have changed
        /// </summary>
        public virtual void RaiseSortPositionChanged()
        {

        }

        #endregion
    }
}
