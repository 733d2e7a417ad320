/*
 * Shows a background paintable with one optional child laid out inside it; the background alone
 * decides the container's size. Measure sizes the background and child, then Arrange places the
 * child within the background's rectangle by the child's own margin and justification. Mouse
 * checks go only to the child.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using VisualCore;

namespace Layout
{
    /// <summary>
    /// Contains a single child element within a background paintable.
    /// </summary>
    public class Container : LayoutElement
    {
        private LayoutElement _child;

        /// <summary>
        /// The background of the container.
        /// </summary>
        public PaintablePresenter Background { get; private set; }

        /// <summary>
        /// The single element child of the container.
        /// </summary>
        public LayoutElement Child
        {
            get => _child;
            set
            {
                // Changing the child marks the global layout dirty, so the next
                // LayoutManager.Update re-measures and re-arranges from the core panel; assigning
                // the same child does nothing.
                if(_child != value)
                {
                    _child = value;
                    LayoutManager.Invalidate();
                }
            }
        }

        public Container(string backgroundName)
        {
            Background = new PaintablePresenter(backgroundName);
        }

        public override void Arrange(Rectangle availableSpace)
        {
            Background.Arrange(availableSpace);

            DestinationRectangle = Background.DestinationRectangle;

            if(Child != null)
            {
                // With Stretch and a container at 0 of width 200, padding 8 and child margin 4,
                // the child gets a span at 12 of length 176.
                var widthSpan = LayoutUtilities.Justify(DestinationRectangle.Left, DestinationRectangle.Width, Padding, Child.DestinationRectangle.Width, Child.Margin, Child.HorizontalJustification);
                var heightSpan = LayoutUtilities.Justify(DestinationRectangle.Top, DestinationRectangle.Height, Padding, Child.DestinationRectangle.Height, Child.Margin, Child.VerticalJustification);

                Child.Arrange(LayoutUtilities.RectangleFromSpans(widthSpan, heightSpan));
            }
        }

        public override void Measure()
        {
            // An explicit size (anything but int.MinValue) goes to the background; the child's
            // size never changes the container's.
            if (Width != int.MinValue) Background.Width = Width;
            if (Height != int.MinValue) Background.Height = Height;

            Background.Measure();
            Child?.Measure();

            DestinationRectangle = Background.DestinationRectangle;
        }

        public override void Update(GameTime gameTime)
        {
            Child?.Update(gameTime);
            Background.Update(gameTime);
        }

        public override void Draw()
        {
            if (!IsVisible) return;

            Background.Draw();

            // Child is drawn after the background so it appears on top.
            Child?.Draw();
        }

        public override void CheckMouse(ref bool isHandled, ref Point position)
        {
            if (!IsVisible) return;
            Child?.CheckMouse(ref isHandled, ref position);   
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                Background?.Dispose();
                Background = null;
            }

            base.Dispose(disposing);
        }
    }
}
