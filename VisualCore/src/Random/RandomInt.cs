/*
 * Yields ints from a fixed value or a range, returning the value directly when the two bounds
 * match; the range constructor passes through the base, which orders the bounds via EnsureBounds.
 */
using System;
using GalraLin;

namespace VisualCore.Random
{
    /// <summary>
    /// Encapsulates the logic around retrieving a random int, from a range or single value.
    /// </summary>
    public class RandomInt : RangedRandom<int>
    {
        #region Public Methods

        public RandomInt()
        {        
        }

        public RandomInt(int value) : base(value)
        {
            UpperBound = LowerBound = value;
        }

        /// <summary>
        /// The base constructor calls EnsureBounds, so (10, 3) is stored as Lower 3, Upper 10.
        /// </summary>
        public RandomInt(int lowerBound, int upperBound) : base(lowerBound, upperBound)
        {
        }

        public override int GetValue()
        {
            // A single-value instance, e.g. new RandomInt(5), always returns 5.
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
            if (UpperBound.CompareTo(this.LowerBound) < 0)
            {
                int Temp = this.UpperBound;
                UpperBound = this.LowerBound;
                LowerBound = Temp;
            }
        }

        #endregion Protected Methods
    }
}
