/*
 * Lays out its children one after another, either horizontally or vertically. Measure adds up the
 * visible children's sizes along the stacking axis and takes the largest across it, with Padding
 * between items. Explicit Width or Height override these totals. Arrange moves a cursor along the
 * stacking axis and justifies each child into the space left after the cursor. Earlier children
 * are pinned to the start, and the last one may stretch to fill. Changing orientation or fill
 * invalidates layout.
 */
using System;
using GalraLin;
using Microsoft.Xna.Framework;

namespace Layout
{
    public class StackPanel : ItemsPanel
    {
        private Orientation _orientation;
        /// <summary>
        /// When true, the last child stretches to fill the rest of the stacking axis instead of
        /// keeping its measured length.
        /// </summary>
        private bool _fillLastChild;

        public Orientation Orientation
        {
            get { return _orientation; }
            set
            {
                if (_orientation != value)
                {
                    _orientation = value;
                    Invalidate();
                }
            }
        }

        public bool FillLastChild
        {
            get { return _fillLastChild; }
            set
            {
                if (_fillLastChild != value)
                {
                    _fillLastChild = value;
                    Invalidate();
                }
            }
        }

        public override void Measure()
        {
            int width = 0;
            int height = 0;

            if (Children.Count > 0)
            {
                // Leading padding is added only when there are children, so an empty panel
                // measures 0x0 unless it has an explicit size.
                height += Padding;
                width += Padding;
            }

            for (int i = 0; i < Children.Count; i++)
            {
                var child = Children[i];

                if (child.IsVisible)
                {
                    child.Measure();
                    
                    if (Orientation == Orientation.Horizontal)
                    {
                        // Each visible child adds its size, both margins and one Padding gap.
                        // Example: padding 4 with children 20x10 (margin 2) and 30x16 (margin 0)
                        // gives width 4+28+34 = 66 and height max(22, 24) = 24.
                        width += child.DestinationRectangle.Width + child.Margin * 2 + Padding;
                        height = Math.Max(height, child.DestinationRectangle.Height + child.Margin * 2 + Padding * 2);
                    }
                    else
                    {
                        height += child.DestinationRectangle.Height + child.Margin * 2 + Padding;
                        width = Math.Max(width, child.DestinationRectangle.Width + child.Margin * 2 + Padding * 2);
                    }
                }
            }

            // An explicit size replaces the measured total, but the children have still been
            // measured above.
            if (Width != Int32.MinValue)
            {
                width = Width;
            }

            if (Height != Int32.MinValue)
            {
                height = Height;
            }

            DestinationRectangle = new Rectangle(0, 0, width, height);
        }

        public override void Arrange(Rectangle availableSpace)
        {
            DestinationRectangle = availableSpace;
            
            int position;

            if (Orientation == Orientation.Horizontal)
            {
                position = availableSpace.Left;
            }
            else
            {
                position = availableSpace.Top;
            }

            // Every child is arranged here, including hidden ones that Measure skipped, using
            // whatever size they last measured.
            for (int i = 0; i < Children.Count; i++)
            {
                var child = Children[i];
                Span span;
                Span otherSpan;

                if (Orientation == Orientation.Horizontal)
                {
                    // The space offered starts at the cursor and runs to the panel's right edge,
                    // so each child sees only what is left after the earlier ones.
                    span = LayoutUtilities.Justify(position, DestinationRectangle.Width - (position - DestinationRectangle.Left), Padding, child.DestinationRectangle.Width, child.Margin, GetHorizontalJustification(i, Children.Count));
                    otherSpan = LayoutUtilities.Justify(DestinationRectangle.Top, DestinationRectangle.Height, Padding, child.DestinationRectangle.Height, child.Margin, child.VerticalJustification);
                    // The cursor moves to the end of the child's span plus its margin, leaving
                    // room for the trailing margin before the next child.
                    position = (span.Position + span.Length) + child.Margin;
                }
                else
                {
                    span = LayoutUtilities.Justify(DestinationRectangle.Left, DestinationRectangle.Width, Padding, child.DestinationRectangle.Width, child.Margin, child.HorizontalJustification);
                    otherSpan = LayoutUtilities.Justify(position, DestinationRectangle.Height - (position - DestinationRectangle.Top), Padding, child.DestinationRectangle.Height, child.Margin, GetVerticalJustification(i, Children.Count));
                    position = (otherSpan.Position + otherSpan.Length) + child.Margin;
                }
                
                child.Arrange(LayoutUtilities.RectangleFromSpans(span, otherSpan));
            }
        }

        private HorizontalJustification GetHorizontalJustification(int index, int itemCount)
        {
            // Only the last child can stretch, and only when FillLastChild is set; all other
            // children keep the start alignment.
            if (FillLastChild && index == itemCount - 1)
            {
                return HorizontalJustification.Stretch;
            }
            else
            {
                return HorizontalJustification.Left;
            }
        }

        private VerticalJustification GetVerticalJustification(int index, int itemCount)
        {
            if (FillLastChild && index == itemCount - 1)
            {
                return VerticalJustification.Stretch;
            }
            else
            {
                return VerticalJustification.Top;
            }
        }
    }
}
