using GalraLin;

namespace VisualCore.Random
{
    /// <summary>
    /// Encapsulates the logic around retrieving a random float representing a length or distance
    /// that is multiplied by the current tile size from VisualCore's RenderUtilities.
    /// </summary>
    public class RandomTileLength : RangedRandom<float>
    {
        #region Public Methods

        /// <summary>
        /// Bounds stay zero until assigned from XML.
        /// </summary>
        public RandomTileLength()
        {
        }

        public override float GetValue()
        {
            // The range is in tiles and the result is scaled by the tile size, e.g. 1.5 tiles at
            // size 32 gives 48.
            if (UpperBound == LowerBound)
                return RenderUtilities.TileSize * UpperBound;
            else
                return RenderUtilities.TileSize * RandomUtilities.GetRandom(LowerBound, UpperBound);
        }

        #endregion Public Methods

        #region Protected Methods

        protected override void EnsureBounds()
        {
            // Reversed bounds are swapped before any draw.
            if (this.UpperBound.CompareTo(this.LowerBound) < 0)
            {
                float Temp = this.UpperBound;
                UpperBound = this.LowerBound;
                LowerBound = Temp;
            }
        }

        #endregion Protected Methods
    }
}
