using System;
using Microsoft.Xna.Framework;
using VisualCore;
using Layout;

namespace Render.Scenes
{
    /// <summary>
    /// Layout element that shows a level: it takes the map's size, points the painter's viewport
    /// at the space it is arranged into, and updates and draws the painter. The painter belongs to
    /// the scene and is not disposed here; it may be null.
    /// </summary>
    public class LevelPresenter : LayoutElement
    {
        private LevelPainter _levelPainter;

        public LevelPainter LevelPainter
        {
            get { return _levelPainter; }
            set
            {
                _levelPainter = value;
                if (_levelPainter != null)
                {
                    _levelPainter.ViewPort = DestinationRectangle;
                }
            }
        }

        public override void Measure()
        {
            int width = Width != Int32.MinValue ? Width : RenderUtilities.CurrentEnvironment.MapWidth;
            int height = Height != Int32.MinValue ? Height : RenderUtilities.CurrentEnvironment.MapHeight;
            DestinationRectangle = new Rectangle(0, 0, width, height);
        }

        public override void Arrange(Rectangle availableSpace)
        {
            DestinationRectangle = availableSpace;
            if (_levelPainter != null)
            {
                _levelPainter.ViewPort = DestinationRectangle;
            }
        }

        public override void Update(GameTime gameTime)
        {
            _levelPainter?.Update(gameTime);
        }

        /// <summary>
        /// Needs the batch that Scene.BeginDraw opened; the painter restarts it with its own
        /// settings and leaves it open.
        /// </summary>
        public override void Draw()
        {
            if (!IsVisible || _levelPainter == null)
            {
                return;
            }
            base.Draw();
            _levelPainter.Draw();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _levelPainter = null;
            }
            base.Dispose(disposing);
        }
    }
}
