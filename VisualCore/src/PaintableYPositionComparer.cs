/*
 * A single shared instance is exposed through Instance. Compare returns 0 only when the two IDs
 * are equal.
 */
using System;
using System.Collections.Generic;

namespace VisualCore
{
    /// <summary>
    /// Orders paintables for drawing by sort layer, flatness, Y position, sort modifier and ID.
    /// </summary>
    public class PaintableYPositionComparer : Comparer<PaintableObject>
    {
        #region Properties

        public static PaintableYPositionComparer Instance { get; private set; }

        #endregion

        #region Constructors

        static PaintableYPositionComparer()
        {
            Instance = new PaintableYPositionComparer();
        }

        private PaintableYPositionComparer()
        {
        }

        #endregion

        #region Overrides

        public override int Compare(PaintableObject a, PaintableObject b)
        {
            if (a.SortLayer != b.SortLayer)
            {
                return a.SortLayer.CompareTo(b.SortLayer);
            }

            if (a.IsFlat != b.IsFlat)
            {
                // The arguments are swapped so that a flat object compares as less than a non-flat
                // one and sorts first.
                return b.IsFlat.CompareTo(a.IsFlat);
            }

            if (!a.IsFlat && !b.IsFlat)
            {
                // Flat objects skip this key and order by SortModifier and ID only. Y is
                // truncated, so 10.2 and 10.9 tie.
                var ay = (int)a.Position.Y;
                var by = (int)b.Position.Y;

                if (ay != by)
                {
                    return ay.CompareTo(by);
                }
            }

            // Tertiary sort on SortModifier
            if (a.SortModifier != b.SortModifier)
            {
                return a.SortModifier.CompareTo(b.SortModifier);
            }

            // Fall back on comparing sprite's unique game object ID
            return a.ID.CompareTo(b.ID);
        }

        #endregion
    }
}
