using GalraLin;
using GalraLin.XML;
using System;
using System.Xml.Linq;

namespace VisualCore.Random
{
    /// <summary>
    /// A base for encapsulating random value gathering, possibly from an expected range.
    /// Provides inheritors with a lowerBound and upperBound, able to be used through a base
    /// XElement source or through a constructor. GetValue must be overriden to provide the
    /// value to be returned.
    /// </summary>
    public abstract class RangedRandom<T> where T : IEquatable<T>, new()
    {
        #region Public Properties

        public T UpperBound
        {
            get;
            protected set;
        }

        public T LowerBound
        {
            get;
            protected set;
        }

        #endregion Public Properties

        #region Public Methods

        public RangedRandom()
        {            
        }
        /// <summary>
        /// Creates a "ranged" randomizer around a uniform value.
        /// </summary>
        public RangedRandom(T value)
        {
            // Both bounds get the same value, so GetValue has no range to draw from.
            this.UpperBound = this.LowerBound = value;
        }

        /// <summary>
        /// Creates a ranged randomizer around an expected range for the results.
        /// </summary>
        public RangedRandom(T lowerBound, T upperBound)
        {
            this.LowerBound = lowerBound;
            this.UpperBound = upperBound;
            // Puts reversed constructor arguments into order before any draw.
            this.EnsureBounds();
        }

        public abstract T GetValue();

        /// <summary>
        /// Method to assign value from an element's attributes. The Value1 attribute is
        /// required; the Value2 attribute is optional and, when present, makes the value ranged.
        /// </summary>
        public virtual void BoundsFromXElement(XElement randomElement)
        {
            if (randomElement == null)
                return;

            // Value1 goes into UpperBound first; when Value2 is absent, LowerBound copies it.
            UpperBound = randomElement.ReadAttribute<T>("Value1");

            if (IsElementRanged(randomElement))
            {
                this.LowerBound = randomElement.ReadAttribute<T>("Value2");
                // Value1 may be the smaller value, so the bounds are put into order after both are
                // read.
                this.EnsureBounds();
            }
            else
            {
                this.LowerBound = this.UpperBound;
            }
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Swaps the bounds when needed so LowerBound is not above UpperBound; types that order per
        /// draw may leave it empty.
        /// </summary>
        protected abstract void EnsureBounds();

        protected static bool IsElementRanged(XElement randomElement)
        {
            // A range is indicated only by the presence of Value2, not by its value.
            return randomElement.Attribute("Value2") != null;
        }

        #endregion Protected Methods
    }
}
