/*
 * Yields floats drawn between two bounds, or the single bound when both are equal; bounds come
 * from the inherited XML loader, which calls EnsureBounds to order them.
 */
using GalraLin;
using System;

namespace VisualCore.Random
{
    /// <summary>
    /// Encapsulates the logic around retrieving a random float, from a range or single value.
    /// </summary>
    public class RandomFloat : RangedRandom<float>
    {
        #region Public Methods

        public RandomFloat()
        {
        }

        public override float GetValue()
        {
            // Equal bounds return the fixed value without drawing a random number.
            if (UpperBound == LowerBound)
            {
                return UpperBound;
            }
            else
            {
                return RandomUtilities.GetRandom(this.LowerBound, this.UpperBound);
            }
        }

        #endregion Public Methods

        #region Protected Methods

        protected override void EnsureBounds()
        {
            // Swaps reversed bounds, e.g. Upper 1.5 and Lower 4.0 become Lower 1.5 and Upper 4.0.
            if (UpperBound.CompareTo(this.LowerBound) < 0)
            {
                float Temp = this.UpperBound;
                UpperBound = this.LowerBound;
                LowerBound = Temp;
            }
        }

        #endregion Protected Methods
    }
}
