using GalraLin;
using Microsoft.Xna.Framework;

namespace Layout
{
    /// <summary>
    /// Static utility class for layout operations.
    /// </summary>
    public static class LayoutUtilities
    {
        /// <summary>
        /// Creates a rectangle from two perpendicular spans.
        /// </summary>
        /// <param name="widthSpan"></param>
        /// <param name="heightSpan"></param>
        /// <returns></returns>
        public static Rectangle RectangleFromSpans(Span widthSpan, Span heightSpan)
        {
            return new Rectangle(widthSpan.Position, heightSpan.Position, widthSpan.Length, heightSpan.Length);
        }

        /// <summary>
        /// Justifies a horizontal position between the edges and padding of an element.
        /// </summary>
        /// <param name="containerXPosition"></param>
        /// <param name="containerWidth"></param>
        /// <param name="padding"></param>
        /// <param name="containedWidth"></param>
        /// <param name="margin"></param>
        /// <param name="justification"></param>
        /// <returns></returns>
        public static Span Justify(int containerXPosition, int containerWidth, int padding, int containedWidth, int margin, HorizontalJustification justification)
        {
            return Justify(containerXPosition, containerWidth, padding, containedWidth, margin, (Justification)justification);
        }

        /// <summary>
        /// Justifies a vertical position between the edges and padding of an element.
        /// </summary>
        /// <param name="containerYPosition"></param>
        /// <param name="containerHeight"></param>
        /// <param name="padding"></param>
        /// <param name="containedHeight"></param>
        /// <param name="margin"></param>
        /// <param name="justification"></param>
        /// <returns></returns>
        public static Span Justify(int containerYPosition, int containerHeight, int padding, int containedHeight, int margin, VerticalJustification justification)
        {
            return Justify(containerYPosition, containerHeight, padding, containedHeight, margin, (Justification)justification);
        }

        /// <summary>
        /// Justifies a position between the edges and padding of an element.
        /// </summary>
        /// <param name="containerPosition"></param>
        /// <param name="containerLength"></param>
        /// <param name="padding"></param>
        /// <param name="containedLength"></param>
        /// <param name="margin"></param>
        /// <param name="justification"></param>
        /// <returns></returns>
        public static Span Justify(int containerPosition, int containerLength, int padding, int containedLength, int margin, Justification justification)
        {
            var maxLength = FindMaxLength(containerLength, padding, margin);

            // Stretch, or content too large for the room left after padding and margin, fills that
            // room. Container 200, padding 10, margin 5 gives a start of +15 and a length of 170.
            if (justification == Justification.Stretch || maxLength < containedLength)
                return new Span(containerPosition + padding + margin, maxLength);

            if (justification == Justification.Near)
                return new Span(containerPosition + padding + margin, containedLength);

            // Measured back from the far edge: 200 - 60 - 10 - 5 = 125, so a 60-long item starts
            // at +125.
            if(justification == Justification.Far)
                return new Span((containerPosition + (containerLength - containedLength - padding - margin)),containedLength);

            // Centering ignores padding and margin and halves with integer division: (200/2) -
            // (61/2) = 100 - 30 = 70.
            return new Span(containerPosition + (containerLength / 2 - containedLength / 2), containedLength);
        }

        /// <summary>
        /// Finds the maximum length of an element clamping at 0.
        /// </summary>
        /// <param name="containerLength"></param>
        /// <param name="containerPadding"></param>
        /// <param name="containedMargin"></param>
        /// <returns></returns>
        public static int FindMaxLength(int containerLength, int containerPadding, int containedMargin)
        {
            // Clamped at 0, so padding and margin larger than the container never give a negative
            // length.
            return System.Math.Max(0, containerLength - (containerPadding * 2) - (containedMargin * 2));
        }
    }
}
