/*
 * Yields Vector3 values whose components are drawn independently between per-axis bounds. Bounds
 * are loaded one axis at a time from separate XML elements, each passing through the overridable
 * GetScaledValue, and they are never reordered; instead the static GetRandom sorts each pair of
 * components at draw time, so Value1 may be larger or smaller than Value2.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace VisualCore.Random
{
    /// <summary>
    /// Encapsulates the logic around retrieving a random Vector3, from a range or single value.
    /// </summary>
    public class RandomVector3 : RangedRandom<Vector3>
    {
        #region Public Methods

        public RandomVector3()
        {
        }

        /// <summary>
        /// Left empty because GetRandom copes with either order per component.
        /// </summary>
        protected override void EnsureBounds()
        {
        }

        public override Vector3 GetValue()
        {
            // Each axis draws separately, so Upper (0, 5, 2) and Lower (4, 5, 2) yield X between 0
            // and 4 with Y fixed at 5 and Z at 2.
            return new Vector3(GetRandom(UpperBound.X, LowerBound.X), GetRandom(UpperBound.Y, LowerBound.Y), GetRandom(UpperBound.Z, LowerBound.Z));
        }

        /// <summary>
        /// Replaced by a no-op; callers load bounds through the per-axis methods, which leave the
        /// other two axes as they were.
        /// </summary>
        public override void BoundsFromXElement(XElement randomElement)
        {
        }

        public void XBoundsFromXElement(XElement randomElement)
        {
            if (randomElement == null)
                return;

            // Value1 is scaled before storage, so a subclass's scaling is already applied to the
            // stored bounds.
            float Value1 = GetScaledValue(float.Parse(randomElement.Attribute("Value1").Value, CultureInfo.InvariantCulture));

            // Only the X components change; Y and Z of both bounds are copied from their current
            // values, so the three axis loaders can run in any order.
            if (IsElementRanged(randomElement))
            {
                float Value2 = GetScaledValue(float.Parse(randomElement.Attribute("Value2").Value, CultureInfo.InvariantCulture));
                this.UpperBound = new Vector3(Value1, this.UpperBound.Y, this.UpperBound.Z);
                this.LowerBound = new Vector3(Value2, this.LowerBound.Y, this.LowerBound.Z);
            }
            else
            {
                // A single value pins X by writing it into both bounds.
                this.UpperBound = new Vector3(Value1, this.UpperBound.Y, this.UpperBound.Z);
                this.LowerBound = new Vector3(Value1, this.LowerBound.Y, this.LowerBound.Z);
            }
        }

        public void YBoundsFromXElement(XElement randomElement)
        {
            if (randomElement == null)
                return;

            float Value1 = GetScaledValue(float.Parse(randomElement.Attribute("Value1").Value, CultureInfo.InvariantCulture));

            if (IsElementRanged(randomElement))
            {
                float Value2 = GetScaledValue(float.Parse(randomElement.Attribute("Value2").Value, CultureInfo.InvariantCulture));
                this.UpperBound = new Vector3(this.UpperBound.X, Value1, this.UpperBound.Z);
                this.LowerBound = new Vector3(this.LowerBound.X, Value2, this.LowerBound.Z);
            }
            else
            {
                this.UpperBound = new Vector3(this.UpperBound.X, Value1, this.UpperBound.Z);
                this.LowerBound = new Vector3(this.LowerBound.X, Value1, this.LowerBound.Z);
            }
        }

        public void ZBoundsFromXElement(XElement randomElement)
        {
            if (randomElement == null)
                return;

            float Value1 = GetScaledValue(float.Parse(randomElement.Attribute("Value1").Value, CultureInfo.InvariantCulture));

            if (IsElementRanged(randomElement))
            {
                float Value2 = GetScaledValue(float.Parse(randomElement.Attribute("Value2").Value, CultureInfo.InvariantCulture));
                this.UpperBound = new Vector3(this.UpperBound.X, this.UpperBound.Y, Value1);
                this.LowerBound = new Vector3(this.LowerBound.X, this.LowerBound.Y, Value2);
            }
            else
            {
                this.UpperBound = new Vector3(this.UpperBound.X, this.UpperBound.Y, Value1); 
                this.LowerBound = new Vector3(this.LowerBound.X, this.LowerBound.Y, Value1);
            }
        }

        #endregion Public Methods

        #region Protected Methods

        protected virtual float GetScaledValue(float value)
        {
            return value;
        }

        protected static float GetRandom(float bound1, float bound2)
        {
            // Equal bounds, including both zero from a default instance, return bound1 without
            // drawing.
            if (bound1 < bound2)
            {
                return RandomUtilities.GetRandom(bound1, bound2);
            }
            else if (bound2 < bound1)
            {
                return RandomUtilities.GetRandom(bound2, bound1);
            }
            else
            {
                return bound1;
            }
        }

        #endregion Protected Methods
    }
}
