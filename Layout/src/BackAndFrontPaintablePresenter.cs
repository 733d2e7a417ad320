/*
 * Draws two paintables stacked, sizing the pair from the background and centering the foreground
 * inside it. Measure must run before Arrange, because Arrange reads the foreground size that
 * Measure leaves in its DestinationRectangle. Translation, updates, draws and cues go to both
 * paintables, and mouse and enabled-state events on this element become cues sent to both.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using VisualCore;

namespace Layout
{
    /// <summary>
    /// A layout element dedicated to rendering any two paintables, one over the
    /// other.  Background controls sizing.  The foreground is centered, and can
    /// be sized relative to the background by setting margin, though by default
    /// it will be the same size as the background.
    /// </summary>
    public class BackAndFrontPaintablePresenter : LayoutElement
    {
        /// <summary>
        /// The paintable that is drawn behind the foreground paintable.
        /// </summary>
        public PaintablePresenter Background { get; private set; }
        /// <summary>
        /// The paintable that is drawn in front of the background paintable.
        /// </summary>
        public PaintablePresenter Foreground { get; private set; }

        public override Point Translation
        {
            get => base.Translation;
            // Background and Foreground are null after Dispose, so the setter checks them before
            // passing the translation on.
            set
            {
                base.Translation = value;
                if (Background != null) Background.Translation = value;
                if (Foreground != null) Foreground.Translation = value;
            }
        }

        public BackAndFrontPaintablePresenter(string backgroundName)
        {
            Background = new PaintablePresenter(backgroundName);

            // Only a background name is given, so the foreground is created without a name.
            Foreground = new PaintablePresenter();
        }

        public BackAndFrontPaintablePresenter(string backgroundName, string foregroundName)
        {
            Background = new PaintablePresenter(backgroundName);
            Foreground = new PaintablePresenter(foregroundName);
        }


        public override void Arrange(Rectangle availableSpace)
        {
            // The background is arranged first because its rectangle becomes this element's
            // rectangle and the area the foreground is centered in.
            Background.Arrange(availableSpace);

            DestinationRectangle = Background.DestinationRectangle;

            // A centered span starts at Left + Width/2 - foreground width/2, e.g. Left 10, Width
            // 100, foreground 40 gives 40. A foreground wider than Width - 2*Padding - 2*Margin is
            // shrunk to that: Width 100, Padding 5, Margin 10, foreground 80 gives a span at 25 of
            // length 70.
            var widthSpan = LayoutUtilities.Justify(DestinationRectangle.Left, DestinationRectangle.Width, Padding, Foreground.DestinationRectangle.Width, Foreground.Margin, HorizontalJustification.Center);
            var heightSpan = LayoutUtilities.Justify(DestinationRectangle.Top, DestinationRectangle.Height, Padding, Foreground.DestinationRectangle.Height, Foreground.Margin, VerticalJustification.Center);

            Foreground.Arrange(LayoutUtilities.RectangleFromSpans(widthSpan, heightSpan));

        }

        public override void Measure()
        {
            // int.MinValue marks an unset size; an explicit Width or Height is handed to the
            // background, which decides the size of the whole element.
            if (Width != int.MinValue) Background.Width = Width;
            if (Height != int.MinValue) Background.Height = Height;

            Background.Measure();
            Foreground.Measure();

            DestinationRectangle = Background.DestinationRectangle;
        }

        public override void Update(GameTime gameTime)
        {
            Background.Update(gameTime);
            Foreground.Update(gameTime);
        }

        public override void Draw()
        {
            if (!IsVisible) return;

            // Background is drawn first so the foreground paints over it.
            Background.Draw();

            Foreground.Draw();
        }

        public override void Cue(Cue cue)
        {
            Background.Cue(cue);
            Foreground.Cue(cue);
        }

        internal override void OnMouseEnter()
        {
            base.OnMouseEnter();

            // Hover cues are sent only while enabled, so a disabled element keeps its Disabled
            // look.
            if (IsEnabled)
                Cue(new Cue(GameEvent.MousedOver));
        }
        internal override void OnMouseLeave()
        {
            base.OnMouseLeave();

            if (IsEnabled)
                Cue(new Cue(GameEvent.Idle));
        }
        internal override void OnPressed()
        {
            base.OnPressed();

            // Unlike the hover cues, press and release cues are sent even when the element is
            // disabled.
            Cue(new Cue(GameEvent.Pressed));
        }

        internal override void OnReleased()
        {
            base.OnReleased();

            Cue(new Cue(GameEvent.Idle));
        }

        internal override void OnEnabled()
        {
            base.OnEnabled();

            Cue(new Cue(GameEvent.Idle));
        }

        internal override void OnDisabled()
        {
            base.OnDisabled();

            Cue(new Cue(GameEvent.Disabled));
        }


        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                Background?.Dispose();
                Background = null;

                Foreground?.Dispose();
                Foreground = null;
            }

            base.Dispose(disposing);
        }
    }
}
