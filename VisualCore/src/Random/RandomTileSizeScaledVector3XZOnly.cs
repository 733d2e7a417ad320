using Microsoft.Xna.Framework;

namespace VisualCore.Random
{
    /// <summary>
    /// Encapsulates the logic around retrieving a random Vector3 that represents a position or location on the X and Z axes,
    /// with a constant Y value equal to zero. The found values are scaled by the current tile size from VisualCore's
    /// RenderUtilities.
    /// </summary>
    public class RandomTileSizeScaledVector3XZOnly : RandomVector3
    {
        #region Public Methods

        public RandomTileSizeScaledVector3XZOnly()
        {
        }

        public RandomTileSizeScaledVector3XZOnly(Vector3 value)
        {
            // X is scaled by the tile size, Y is forced to zero, and Z goes through GetJumpHeight
            // after scaling.
            var v = new Vector3(value.X * RenderUtilities.TileSize, 0, RenderUtilities.GetJumpHeight(value.Z * RenderUtilities.TileSize));
            this.LowerBound = v;
            this.UpperBound = v;
        }

        public override Vector3 GetValue()
        {
            // Y is always zero; RandomVector3.GetRandom accepts the bounds in either order.
            return new Vector3(RandomVector3.GetRandom(this.UpperBound.X, this.LowerBound.X), 0, RandomVector3.GetRandom(this.UpperBound.Z, this.LowerBound.Z));
        }

        #endregion Public Methods

        /// <summary>
        /// Applied to the numbers parsed from XML, so XML values are given in tiles.
        /// </summary>
        protected override float GetScaledValue(float value)
        {
            return value * RenderUtilities.TileSize;
        }
    }
}
