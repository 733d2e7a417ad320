/*
 * Yields TimeSpans from a fixed duration or a range, replacing the inherited XML loader with one
 * that reads whole milliseconds so the XML holds plain integers.
 */
using GalraLin;
using GalraLin.XML;
using System;
using System.Globalization;
using System.Xml.Linq;

namespace VisualCore.Random
{
    /// <summary>
    /// Encapsulates the logic around retrieving a random milliseconds-denominated TimeSpan, from a range or single value.
    /// </summary>
    public class RandomTimeSpan : RangedRandom<TimeSpan>
    {
        #region Public Methods

        public RandomTimeSpan()
        {
        }

        public RandomTimeSpan(TimeSpan value) : base(value)
        {
        }

        public RandomTimeSpan(TimeSpan lowerBound, TimeSpan upperBound) : base(lowerBound, upperBound)
        {
        }

        /// <summary>
        /// Value1 always fills UpperBound and the optional Value2 fills LowerBound; EnsureBounds
        /// then reorders them, so Value1 200 and Value2 500 end as Lower 200 ms, Upper 500 ms.
        /// </summary>
        public override void BoundsFromXElement(XElement randomElement)
        {
            if (randomElement == null)
                return;

            // Parsed with the invariant culture and integer style, so a missing Value1 or a
            // fractional or non-numeric value throws instead of being read.
            this.UpperBound = TimeSpan.FromMilliseconds(int.Parse(randomElement.Attribute("Value1").Value, NumberStyles.Integer, CultureInfo.InvariantCulture));

            if (IsElementRanged(randomElement))
            {
                this.LowerBound = TimeSpan.FromMilliseconds(int.Parse(randomElement.Attribute("Value2").Value, NumberStyles.Integer, CultureInfo.InvariantCulture));
                this.EnsureBounds();
            }
            else
            {
                // Without Value2 the bounds match, which makes GetValue return the duration
                // unchanged.
                this.LowerBound = this.UpperBound;
            }
        }

        public override TimeSpan GetValue()
        {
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
                TimeSpan Temp = this.UpperBound;
                UpperBound = this.LowerBound;
                LowerBound = Temp;
            }
        }

        #endregion Protected Methods
    }
}
