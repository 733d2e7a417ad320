using GalraLin;
using Microsoft.Xna.Framework;
using VisualCore;

namespace Layout
{
    /// <summary>
    /// Basic panel is a base class which can support any number of child elements.
    /// It is designed to be extended by panels requiring a specific layout of child content.
    /// BasicPanel will size its dimensions to fit all child elements, and measure and draw all child elements.
    /// Brittle and simple, without any classing support.  Overlaps elements nested with each other and does not share space,
    /// so items will not constrain each other.
    /// </summary>
    public class BasicPanel : ItemsPanel
    {
        public BasicPanel()
        {
            HorizontalJustification = HorizontalJustification.Stretch;
            VerticalJustification = VerticalJustification.Stretch;
        }

        public override void Measure()
        {
            int w = 0;
            int h = 0;
            
            for(int i=0; i < Children.Count; i++)
            {
                var element = Children[i];
                element.Measure();

                // Each child's desired size plus its margins and this panel's padding on both
                // sides. A child 100 wide with margin 4 and padding 10 needs 100 + 8 + 20 = 128.
                w = System.Math.Max(w, element.DestinationRectangle.Width + (element.Margin * 2) + Padding * 2 );
                h = System.Math.Max(h, element.DestinationRectangle.Height + (element.Margin * 2) + Padding * 2);
            }

            // An explicit size always overrides the fitted size, even when it is smaller than the
            // children need.
            if (Width != int.MinValue) w = Width;
            if (Height != int.MinValue) h = Height;

            DestinationRectangle = new Rectangle(0, 0, w, h);
        }

        public override void Arrange(Rectangle availableSpace)
        {
            // Takes all of the space it is given, not its measured size; children are then
            // justified within it and may overlap.
            DestinationRectangle = availableSpace;

            for (int i = 0; i < Children.Count; i++)
            {
                var element = Children[i];

                // Relies on Measure having run first, since the child's measured size is read from
                // its DestinationRectangle.
                var widthSpan = LayoutUtilities.Justify(DestinationRectangle.Left, DestinationRectangle.Width, Padding, element.DestinationRectangle.Width, element.Margin, element.HorizontalJustification);
                var heightSpan = LayoutUtilities.Justify(DestinationRectangle.Top, DestinationRectangle.Height, Padding, element.DestinationRectangle.Height, element.Margin, element.VerticalJustification);
                Children[i].Arrange(LayoutUtilities.RectangleFromSpans(widthSpan, heightSpan));
            }
        }
    }
}
