/*
 * Wraps one content element and passes size, translation, enabled state, cues, updates and drawing
 * on to it. With no content it measures and arranges to an empty rectangle and draws nothing.
 */
using GalraLin;
using Microsoft.Xna.Framework;
using VisualCore;

namespace Layout
{
    public class ContentPresenter : LayoutElement
    {
        private LayoutElement _content;
        
        /// <summary>
        /// The content to be rendered.
        /// </summary>
        public LayoutElement Content
        {
            get => _content;
            set
            {
                if(_content != value)
                {
                    // Invalidate is called only on a real change, so reassigning the same content
                    // triggers no new layout.
                    _content = value;

                    Invalidate();
                }
            }
        }

        public override Point Translation
        {
            get => base.Translation;
            set
            {
                base.Translation = value;

                if (Content != null) Content.Translation = value;
            }
        }

        internal override void OnDisabled()
        {
            // Enabled state reaches the content through its IsEnabled property rather than a cue.
            if (Content != null) Content.IsEnabled = false;
        }

        internal override void OnEnabled()
        {
            if (Content != null) Content.IsEnabled = true;
        }

        public override void Draw()
        {
            if (!IsVisible) return;
            Content?.Draw();
        }

        public override void Measure()
        {
            if(Content == null)
            {
                DestinationRectangle = Rectangle.Empty;
                return;
            }

            // An explicit size is copied onto the content before it measures, so the content's
            // measured rectangle reflects it.
            if (Width != int.MinValue) Content.Width = Width;
            if (Height != int.MinValue) Content.Height = Height;

            Content.Measure();

            DestinationRectangle = Content.DestinationRectangle;
        }

        public override void Cue(Cue cue)
        {
            base.Cue(cue);
            Content?.Cue(cue);
        }

        public override void Arrange(Rectangle availableSpace)
        {
            if(Content == null)
            {
                DestinationRectangle = Rectangle.Empty;
                return;
            }

            // The content gets the whole available space, and the presenter takes that space too
            // rather than the content's measured size.
            Content.Arrange(availableSpace);
            DestinationRectangle = availableSpace;
        }

        public override void Update(GameTime gameTime)
        {
            Content?.Update(gameTime);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
